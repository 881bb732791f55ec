using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A page whose navigation bar shows the programme logo, the sponsor logo and the programme
    /// colours; the Android head's HeaderedContentPageRenderer draws them.
    /// </summary>
    public class HeaderedContentPage : ContentPage
    {
        public static readonly BindableProperty BarLogoUrlProperty = BindableProperty.Create(nameof(BarLogoUrl), typeof(string), typeof(HeaderedContentPage));
        public static readonly BindableProperty BarSponsorLogoUrlProperty = BindableProperty.Create(nameof(BarSponsorLogoUrl), typeof(string), typeof(HeaderedContentPage));
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(HeaderedContentPage), Color.Default);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(HeaderedContentPage), Color.Default);

        public string BarLogoUrl
        {
            get { return (string)GetValue(BarLogoUrlProperty); }
            set { SetValue(BarLogoUrlProperty, value); }
        }

        public string BarSponsorLogoUrl
        {
            get { return (string)GetValue(BarSponsorLogoUrlProperty); }
            set { SetValue(BarSponsorLogoUrlProperty, value); }
        }

        public Color BarTextColor
        {
            get { return (Color)GetValue(BarTextColorProperty); }
            set { SetValue(BarTextColorProperty, value); }
        }

        public Color BarBackgroundColor
        {
            get { return (Color)GetValue(BarBackgroundColorProperty); }
            set { SetValue(BarBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Asks the renderer to lay the bar out again, so the logo is centred once the bar has its
        /// final size.
        /// </summary>
        public void SetLogoMarginsToAlignCenter()
        {
            Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(BarLogoUrl)));
        }
    }
}
