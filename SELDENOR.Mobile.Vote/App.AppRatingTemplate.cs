/*
 * Builds, in code, the view for an app rating prompt. The root grid holds a bound rating image
 * with two image buttons over it, and a question banner along the bottom. LoadDataTemplate
 * assembles this element tree. CreateRatingButton makes each button send "NO" or "YES" through a
 * bound SendRatingCommand. GetConverter reads converters from the application's resources, so
 * those keys must be registered before the template loads. PlatformSize picks a larger size on
 * Windows Phone than on Android and iOS.
 */
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageButton = SELDENOR.Mobile.Vote.Controls.ImageButton;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        private sealed partial class AppRatingTemplate
        {
            internal object LoadDataTemplate()
            {
                var root = new Grid();
                // Row 0 takes three quarters of the height and row 1 one quarter; for example, 800
                // units tall splits into 600 and 200.
                root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(24d)
                };
                var ratingImage = new CachedImage();
                ratingImage.SetBinding(CachedImage.ImageUrlProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.AppRatingImageUrl",
                        converter: GetConverter("UrlToDeviceIdiomSpecificUrlConverter")));
                ratingImage.HeightRequest = PlatformSize(210d, 140d);
                ratingImage.WidthRequest = PlatformSize(210d, 140d);
                imageGrid.Children.Add(ratingImage);
                root.Children.Add(imageGrid);

                var buttonsGrid = new Grid();
                // The buttons share row 0 with imageGrid, which defaults to row 0, so they overlay
                // the image area. The image aligns to the top and the buttons to the bottom.
                Grid.SetRow(buttonsGrid, 0);
                buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                // There are three equal columns, and the middle one stays empty, so No sits at the
                // left and Yes at the right.
                buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition());

                // The bottom padding holds the button 12 units above the edge of the row.
                var noGrid = new Grid { Padding = new Thickness(0d, 0d, 0d, 12d) };
                Grid.SetColumn(noGrid, 0);
                noGrid.Children.Add(CreateRatingButton("SELDENOR.Mobile.Vote.Images.Buttons.No.png", "NO"));
                buttonsGrid.Children.Add(noGrid);

                var yesGrid = new Grid { Padding = new Thickness(0d, 0d, 0d, 12d) };
                Grid.SetColumn(yesGrid, 2);
                yesGrid.Children.Add(CreateRatingButton("SELDENOR.Mobile.Vote.Images.Buttons.Yes.png", "YES"));
                buttonsGrid.Children.Add(yesGrid);

                root.Children.Add(buttonsGrid);

                var questionLayout = new StackLayout();
                Grid.SetRow(questionLayout, 1);
                // Every binding path resolves against the BindingContext that the root receives,
                // so that context must expose ProgramViewModel and SendRatingCommand.
                questionLayout.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.VoteDesign.YesNoTextBackgroundColor",
                        converter: GetConverter("StringToColorConverter")));
                questionLayout.Padding = new Thickness(12d, 24d);
                questionLayout.VerticalOptions = LayoutOptions.EndAndExpand;

                // The question text is fixed; only its color is bound.
                var questionLabel = new Label
                {
                    Text = "Tetszik a SELDENOR Live?",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                questionLabel.SetBinding(Label.TextColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor",
                        converter: GetConverter("StringToColorConverter")));
                questionLabel.HorizontalOptions = LayoutOptions.Center;
                questionLayout.Children.Add(questionLabel);

                root.Children.Add(questionLayout);

                return root;
            }

            private static ImageButton CreateRatingButton(string imageResource, string rating)
            {
                var button = new ImageButton();
                // The image is loaded from an embedded resource by its full name.
                button.Source = (ImageSource)new ImageResourceExtension { Source = imageResource }.ProvideValue(null);
                button.SetBinding(ImageButton.CommandProperty, new Binding("SendRatingCommand"));
                // The command receives the literal rating string as its parameter.
                button.SetValue(ImageButton.CommandParameterProperty, rating);
                button.HorizontalOptions = LayoutOptions.Center;
                button.VerticalOptions = LayoutOptions.End;
                button.HeightRequest = PlatformSize(140d, 96d);
                button.WidthRequest = PlatformSize(140d, 96d);
                return button;
            }

            private static IValueConverter GetConverter(string key)
            {
                // A missing key, or a value that is not an IValueConverter, makes this throw.
                return (IValueConverter)Application.Current.Resources[key];
            }

            private static double PlatformSize(double winPhone, double phone)
            {
#pragma warning disable 618
                var size = new OnPlatform<double> { WinPhone = winPhone, Android = phone, iOS = phone };
#pragma warning restore 618
                return size;
            }
        }
    }
}
