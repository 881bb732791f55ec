/*
 * Builds the data template for a page header: a grid whose star row centers an icon next to a
 * title, over a one-unit divider row. All colors, the icon URL and the title come from bindings on
 * the binding context of each templated item, and the converters and height come from the
 * application's resource dictionary.
 */
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote {
    public partial class App : Application {
        private DataTemplate CreateHierarchicalPageHeaderTemplate() {
            // The factory runs each time the template is instantiated, so every header gets its
            // own element tree and the resource lookups happen at that time.
            return new DataTemplate(() => {
                var root = new Grid();
                root.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.FunctionDesign.BackgroundColor",
                        converter: (IValueConverter)Resources["StringToColorConverter"]));
                // The cast needs this resource to hold a boxed double.
                root.HeightRequest = (double)Resources["PlatformSpecHeight"];
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // This fixed one-unit row holds the divider that draws the bottom border.
                root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var content = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var icon = new CachedImage();
                icon.SetBinding(CachedImage.ImageUrlProperty,
                    new Binding("ApplicationFunction.IconUrl",
                        converter: (IValueConverter)Resources["UrlToDeviceIdiomSpecificUrlConverter"]));
                icon.VerticalOptions = LayoutOptions.Center;
                icon.HorizontalOptions = LayoutOptions.Center;
                // OnPlatform picks the icon height for the running platform.
                icon.HeightRequest = new OnPlatform<double> { WinPhone = 26d, Android = 28d, iOS = 20d };
                content.Children.Add(icon);

                // The horizontal padding of 12 spaces the title away from the icon.
                var titleContainer = new Grid { Padding = new Thickness(12d, 0d) };

                var title = new Label();
                title.SetBinding(Label.TextProperty, new Binding("Title"));
                title.VerticalTextAlignment = TextAlignment.Center;
                title.SetBinding(Label.TextColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.FunctionDesign.TextColor",
                        converter: (IValueConverter)Resources["StringToColorConverter"]));
                title.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                // Long titles are cut off at their end.
                title.LineBreakMode = LineBreakMode.TailTruncation;
                titleContainer.Children.Add(title);

                content.Children.Add(titleContainer);
                root.Children.Add(content);

                var divider = new Grid();
                // The divider goes in the one-unit row, while the content stays in row 0 by
                // default.
                Grid.SetRow(divider, 1);
                divider.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.FunctionDesign.BorderColor",
                        converter: (IValueConverter)Resources["StringToColorConverter"]));
                root.Children.Add(divider);

                return root;
            });
        }
    }
}
