/*
 * Builds, in code, the header template for a vote question: a horizontal row with a picture on the
 * left and a two-row grid of message and sub-message text on the right. Every binding uses the
 * control itself as its source, so the header follows the control's VoteData and DesignConfig
 * rather than the binding context of the element the template is applied to. Converters are looked
 * up by key when the template is instantiated, first in the control's resources and then in the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoteControl : ContentView
    {
        private DataTemplate CreateQuestionHeaderTemplate()
        {
            // Each run of this factory builds a fresh layout tree, so headers created from the
            // template share only their bindings to this control.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(6d, 6d, 6d, 0d)
                };

                // Giving each layout its own name scope lets every instance register "ImageView"
                // without clashing with other instances.
                var nameScope = new NameScope();
                NameScope.SetNameScope(layout, nameScope);

                var imageView = new CachedImage
                {
                    StyleId = "ImageView",
                    HorizontalOptions = LayoutOptions.Start,
                    Aspect = Aspect.AspectFit,
                    IsVisible = false
                };
                ((INameScope)nameScope).RegisterName("ImageView", imageView);

                imageView.SetBinding(CachedImage.ImageUrlProperty, new Binding(
                    "VoteData.Question.PictureURL",
                    converter: GetConverter("UrlToDeviceIdiomSpecificUrlConverter"),
                    source: this));

                // The image starts hidden and is shown only while both conditions hold, each
                // converter's result matching "True"; when either stops matching, the setter is
                // withdrawn and IsVisible returns to false.
                var visibilityTrigger = new MultiTrigger(typeof(Image));
                visibilityTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding(
                        "VoteData.Question.PictureURL",
                        converter: GetConverter("UrlToVisibilityConverter"),
                        source: this),
                    Value = "True"
                });
                visibilityTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding(
                        "VoteData.Question",
                        converter: GetConverter("NullToVisibilityConverter"),
                        source: this),
                    Value = "True"
                });
                visibilityTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.IsVisibleProperty,
                    Value = true
                });
                imageView.Triggers.Add(visibilityTrigger);

                // The OnPlatform value converts to a double height: 96 on Android and iOS, 150 on
                // Windows Phone.
                imageView.HeightRequest = new OnPlatform<double>
                {
                    Android = 96d,
                    WinPhone = 150d,
                    iOS = 96d
                };

                layout.Children.Add(imageView);

                var textGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Two auto-sized rows, each as tall as its label's wrapped text; the message label
                // stays in row 0 by default.
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var messageLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                messageLabel.SetBinding(Label.TextProperty, new Binding(
                    "VoteData.Question.Message",
                    source: this));
                messageLabel.SetBinding(Label.TextColorProperty, new Binding(
                    "DesignConfig.AppDesign.TextColor",
                    converter: GetConverter("StringToColorConverter"),
                    source: this));
                textGrid.Children.Add(messageLabel);

                var subMessageLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Without this the sub-message would share row 0 and draw over the message.
                Grid.SetRow(subMessageLabel, 1);
                subMessageLabel.SetBinding(Label.TextProperty, new Binding(
                    "VoteData.Question.SubMessage",
                    source: this));
                subMessageLabel.SetBinding(Label.TextColorProperty, new Binding(
                    "DesignConfig.AppDesign.TextColor",
                    converter: GetConverter("StringToColorConverter"),
                    source: this));
                textGrid.Children.Add(subMessageLabel);

                layout.Children.Add(textGrid);

                return layout;
            });
        }

        /// <summary>
        /// Resolves a converter by resource key, preferring the control's own dictionary over the
        /// application's. When the key is missing from both, the result is null and bindings built
        /// with it pass values through unconverted.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                // A match here ends the search even when the value is not a converter, in which
                // case null is returned without checking application resources.
                return value as IValueConverter;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }

            return null;
        }
    }
}
