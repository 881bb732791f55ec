using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Vote.Converters;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// The advertisement strip at the bottom of a page: the banner page for this device's idiom,
    /// at the banner's height; hidden while there is no banner.
    /// </summary>
    public class LowerBanner : ContentView
    {
        public static readonly BindableProperty BannerSourceProperty = BindableProperty.Create(nameof(BannerSource), typeof(Banner), typeof(LowerBanner),
            propertyChanged: (bindable, oldValue, newValue) => ((LowerBanner)bindable).Show((Banner)newValue));

        private readonly WebView _webView = new WebView();

        public LowerBanner()
        {
            Content = _webView;
            IsVisible = false;
        }

        public Banner BannerSource
        {
            get { return (Banner)GetValue(BannerSourceProperty); }
            set { SetValue(BannerSourceProperty, value); }
        }

        private void Show(Banner banner)
        {
            var url = new BannerToDeviceIdiomSpecificUrlConverter().Convert(banner, typeof(string), null, null) as string;
            var size = Device.Idiom == TargetIdiom.Phone ? banner?.SizeMobile : banner?.SizeTablet;
            IsVisible = !string.IsNullOrEmpty(url);
            _webView.Source = IsVisible ? new UrlWebViewSource { Url = url } : null;
            HeightRequest = size != null && size.Height > 0 ? size.Height : 50;
        }
    }
}
