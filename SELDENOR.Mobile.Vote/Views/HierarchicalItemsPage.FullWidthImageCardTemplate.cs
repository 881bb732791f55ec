/*
 * Builds the list cell for a full-width image card in code: a thumbnail with a centered play icon
 * laid over it, then a title and description panel whose colors come from the owning page's card
 * design settings. LoadDataTemplate assembles the view tree. It uses FindResource to get
 * converters and styles from the parentValues chain, falling back to application resources, and
 * FindPage to get the page that serves as the binding source for the colors. parentValues must be
 * set before LoadDataTemplate runs, because both helpers iterate it.
 */
using System.Linq;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Views
{
    public partial class HierarchicalItemsPage : Controls.HeaderedContentPage
    {
        private sealed partial class FullWidthImageCardCellTemplate
        {
            /// <summary>
            /// Ancestor chain searched from first to last, so when two elements define the same
            /// resource key, the earlier one wins.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call returns a new cell tree. The unqualified bindings (ThumbnailUrl,
            /// ElementType, Title, Description) resolve against the cell's binding context, which
            /// is the list item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var container = new ContentView();

                var stack = new StackLayout
                {
                    Margin = new OnPlatform<Thickness>
                    {
                        WinPhone = new Thickness(12),
                        Android = new Thickness(6),
                        iOS = new Thickness(6)
                    }
                };

                var mediaGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var thumbnail = new CachedImage();
                // The URL goes through a converter before loading. If the key isn't found, the
                // converter is null.
                thumbnail.SetBinding(CachedImage.ImageUrlProperty, new Binding(
                    "ThumbnailUrl",
                    converter: (IValueConverter)FindResource("UrlToDeviceIdiomSpecificUrlConverter")));
                thumbnail.VerticalOptions = LayoutOptions.FillAndExpand;
                thumbnail.Aspect = Aspect.AspectFill;
                // A fixed height of 160 with AspectFill crops the image to fill the full width
                // instead of letterboxing it.
                thumbnail.HeightRequest = 160;
                mediaGrid.Children.Add(thumbnail);

                var playIcon = new Image
                {
                    Source = (ImageSource)new ImageResourceExtension
                    {
                        Source = "SELDENOR.Mobile.Vote.Images.Icons.Play.png"
                    }.ProvideValue(null),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 50
                };
                // The converter decides visibility from ElementType, with "video" passed as its
                // parameter.
                playIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                    "ElementType",
                    converter: (IValueConverter)FindResource("ElementTypeToVisibilityConverter"),
                    converterParameter: "video"));
                // No row or column is set on either child, so both share the grid's single cell
                // and the icon overlays the thumbnail.
                mediaGrid.Children.Add(playIcon);

                stack.Children.Add(mediaGrid);

                // The color bindings below use this page as their source, so they read the page's
                // view model rather than the list item. If no page is in the chain, this is null.
                var page = FindPage();

                var textGrid = new Grid
                {
                    Margin = new Thickness(0, -6, 0, 0),
                    Padding = new Thickness(12),
                    RowSpacing = 6,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                textGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding(
                    "BindingContext.ProgramViewModel.ProgramDesignConfig.CardDesign.BackgroundColor",
                    converter: (IValueConverter)FindResource("StringToColorConverter"),
                    source: page));
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                titleLabel.FontSize = 16;
                titleLabel.FontAttributes = FontAttributes.Bold;
                titleLabel.SetBinding(Label.TextColorProperty, new Binding(
                    "BindingContext.ProgramViewModel.ProgramDesignConfig.CardDesign.TextColor",
                    converter: (IValueConverter)FindResource("StringToColorConverter"),
                    source: page));
                titleLabel.Style = (Style)FindResource("MainListItemTextStyle");
                // The title wraps to as many lines as needed, while the description below is cut
                // off with tail truncation.
                titleLabel.LineBreakMode = LineBreakMode.WordWrap;
                titleLabel.VerticalTextAlignment = TextAlignment.Center;
                titleLabel.HorizontalOptions = LayoutOptions.Start;
                textGrid.Children.Add(titleLabel);

                var descriptionLabel = new Label();
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionLabel.FontSize = 14;
                descriptionLabel.SetBinding(Label.TextColorProperty, new Binding(
                    "BindingContext.ProgramViewModel.ProgramDesignConfig.CardDesign.DescriptionColor",
                    converter: (IValueConverter)FindResource("StringToColorConverter"),
                    source: page));
                descriptionLabel.Style = (Style)FindResource("MainListItemTextStyle");
                descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
                descriptionLabel.HorizontalOptions = LayoutOptions.Start;
                textGrid.Children.Add(descriptionLabel);

                stack.Children.Add(textGrid);

                container.Content = stack;
                cell.View = container;
                return cell;
            }

            private object FindResource(string key)
            {
                // Elements without a resource dictionary, and entries that aren't VisualElements,
                // are skipped.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element
                        && element.Resources != null
                        && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                object appValue = null;
                // If Application.Current or its Resources is null, or the key is missing, appValue
                // stays null. Callers then cast null, which gives a null converter or style rather
                // than an exception.
                Application.Current?.Resources?.TryGetValue(key, out appValue);
                return appValue;
            }

            private HierarchicalItemsPage FindPage()
            {
                // Returns the first matching page in chain order, or null if there is none.
                return parentValues.OfType<HierarchicalItemsPage>().FirstOrDefault();
            }
        }
    }
}
