/*
 * Builds a data template for a grid that shows a bound image filling the cell, with a round share
 * button overlaid in the bottom-right corner. All bindings resolve against each item's binding
 * context. The two converters are looked up in the application's resources each time the template
 * is instantiated, so both keys must already be registered by then.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using SELDENOR.Mobile.Core;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Extensions;
using SELDENOR.Mobile.Vote.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        private DataTemplate CreateSecondContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var contentImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFit
                };
                // The raw SecondContent.ImageUrl is passed through the resource converter before
                // the cached image uses it as its URL.
                contentImage.SetBinding(CachedImage.ImageUrlProperty,
                    new Binding("SecondContent.ImageUrl",
                        converter: (IValueConverter)Resources["UrlToDeviceIdiomSpecificUrlConverter"]));
                grid.Children.Add(contentImage);

                var shareButton = new CircleImage
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 60d,
                    HeightRequest = 60d,
                    Margin = new Thickness(12d)
                };
                // The string "0.8" is handed to the converter as its parameter along with the
                // accent color string.
                shareButton.SetBinding(CircleImage.FillColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.AccentColor",
                        converter: (IValueConverter)Resources["StringToColorConverter"],
                        converterParameter: "0.8"));
                // The button stays hidden unless the context's IsShareEnabled is true.
                shareButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShareEnabled"));

                var shareIcon = new OnPlatform<ImageSource>
                {
                    Android = (ImageSource)new ImageResourceExtension { Source = "SELDENOR.Mobile.Vote.Images.Icons.Share_Android.png" }.ProvideValue(null),
                    iOS = (ImageSource)new ImageResourceExtension { Source = "SELDENOR.Mobile.Vote.Images.Icons.Share_iOS.png" }.ProvideValue(null)
                };
                shareButton.Source = shareIcon;

                // The button is an image rather than a button, so a tap recognizer bound to
                // ShareContentCommand supplies the action.
                var shareTap = new TapGestureRecognizer();
                shareTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShareContentCommand"));
                shareButton.GestureRecognizers.Add(shareTap);
                // Grid children draw in the order they are added, so adding the button after the
                // image keeps it on top.
                grid.Children.Add(shareButton);

                return grid;
            });
        }
    }
}
