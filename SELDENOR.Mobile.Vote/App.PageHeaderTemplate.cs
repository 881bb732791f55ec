/*
 * Builds the data template for one menu row: a two-row grid whose top row centres a bound icon and
 * title side by side, and whose bottom row is a one-unit divider. Colours are converted from
 * strings taken from the item's ProgramViewModel design settings, while the icon URL and title
 * come from its ApplicationFunction. Each item's binding context therefore needs both properties.
 */
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        /// <summary>
        /// Menu entry for an application function: icon and title in the program's design colours, with a divider line below.
        /// </summary>
        private DataTemplate CreatePageHeaderTemplate()
        {
            // The factory runs once for each created item, so every row gets its own resource
            // lookups and its own controls rather than sharing them.
            return new DataTemplate(() =>
            {
                // Both converters and the height must already be in the application resources. The
                // casts fail if a stored value has another type; for example, a boxed int under
                // PlatformSpecHeight cannot be unboxed as double.
                var colorConverter = (IValueConverter)Resources["StringToColorConverter"];
                var urlConverter = (IValueConverter)Resources["UrlToDeviceIdiomSpecificUrlConverter"];

                var itemGrid = new Grid
                {
                    HeightRequest = (double)Resources["PlatformSpecHeight"]
                };
                itemGrid.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.FunctionDesign.BackgroundColor", converter: colorConverter));
                // Row 0 takes all the height left after row 1, which is fixed at one unit and
                // holds the divider.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var contentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                // When this is assigned to HeightRequest, it converts implicitly to the current
                // platform's value, for example 28 on Android.
                var iconHeight = new OnPlatform<double>
                {
                    WinPhone = 26d,
                    Android = 28d,
                    iOS = 20d
                };

                var icon = new CachedImage
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = iconHeight
                };
                icon.SetBinding(CachedImage.ImageUrlProperty,
                    new Binding("ApplicationFunction.IconUrl", converter: urlConverter));
                contentLayout.Children.Add(icon);

                // Wrapping the label in this grid gives it 12 units of space on its left and
                // right, which separates it from the icon.
                var titleGrid = new Grid
                {
                    Padding = new Thickness(12d, 0d)
                };

                var title = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                title.SetBinding(Label.TextProperty, new Binding("ApplicationFunction.Title"));
                title.SetBinding(Label.TextColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.FunctionDesign.TextColor", converter: colorConverter));
                titleGrid.Children.Add(title);

                contentLayout.Children.Add(titleGrid);
                itemGrid.Children.Add(contentLayout);

                var divider = new Grid();
                // Grid children default to row 0, so without this the divider would overlap the
                // content instead of sitting below it.
                Grid.SetRow(divider, 1);
                divider.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.FunctionDesign.BorderColor", converter: colorConverter));
                itemGrid.Children.Add(divider);

                return itemGrid;
            });
        }
    }
}
