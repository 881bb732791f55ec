/*
 * Supplies a data template that, each time it is instantiated, builds a padded, centered stack
 * holding a 75-unit square image from an embedded resource.
 */
using System.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SELDENOR.Mobile.Vote.Extensions;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        private static DataTemplate CreateApplicationIconTemplate()
        {
            // The factory runs on every instantiation, so each use gets its own image and layout
            // rather than sharing one view.
            return new DataTemplate(() =>
            {
                var iconSource = new ImageResourceExtension
                {
                    Source = "SELDENOR.Mobile.Vote.Images.ApplicationIcon-transparent.png"
                };

                // The markup extension is resolved directly in code with no service provider, and
                // its result is cast to an image source.
                var icon = new Image
                {
                    Source = (ImageSource)iconSource.ProvideValue(null),
                    HeightRequest = 75d,
                    WidthRequest = 75d
                };

                var layout = new StackLayout
                {
                    Padding = new Thickness(6d),
                    HorizontalOptions = LayoutOptions.Center
                };
                layout.Children.Add(icon);

                return layout;
            });
        }
    }
}
