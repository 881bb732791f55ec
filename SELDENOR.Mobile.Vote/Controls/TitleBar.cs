/*
 * Lays out two CachedImage logos in a padded horizontal row, each bound to one of this control's
 * string properties. Setting AppLogo or SponsorLogo passes the address through ImageUrl, which
 * loads the picture.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// The in-page title bar (Windows Phone only): application logo and sponsor logo.
    /// </summary>
    public class TitleBar : ContentView
    {
        public static readonly BindableProperty SponsorLogoProperty = BindableProperty.Create(nameof(SponsorLogo), typeof(string), typeof(TitleBar));
        public static readonly BindableProperty AppLogoProperty = BindableProperty.Create(nameof(AppLogo), typeof(string), typeof(TitleBar));

        public TitleBar()
        {
            var appLogo = new CachedImage { HeightRequest = 40, HorizontalOptions = LayoutOptions.StartAndExpand };
            // With source: this, the logos follow this control's properties rather than the
            // inherited BindingContext.
            appLogo.SetBinding(CachedImage.ImageUrlProperty, new Binding(nameof(AppLogo), source: this));
            var sponsorLogo = new CachedImage { HeightRequest = 40, HorizontalOptions = LayoutOptions.End };
            sponsorLogo.SetBinding(CachedImage.ImageUrlProperty, new Binding(nameof(SponsorLogo), source: this));
            // StartAndExpand lets the app logo take the spare width, which pushes the sponsor logo
            // to the right end; both logos are 40 high.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(12, 6), Children = { appLogo, sponsorLogo } };
        }

        public string SponsorLogo
        {
            get { return (string)GetValue(SponsorLogoProperty); }
            set { SetValue(SponsorLogoProperty, value); }
        }

        public string AppLogo
        {
            get { return (string)GetValue(AppLogoProperty); }
            set { SetValue(AppLogoProperty, value); }
        }
    }
}
