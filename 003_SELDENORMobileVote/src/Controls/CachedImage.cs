using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// An image loaded from an address; ImageUrl sets Source (downloads are cached by the
    /// platform's UriImageSource).
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty ImageUrlProperty = BindableProperty.Create(nameof(ImageUrl), typeof(string), typeof(CachedImage),
            propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).Source = ToSource((string)newValue));

        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        private static ImageSource ToSource(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && !uri.IsFile ? new UriImageSource { Uri = uri } : ImageSource.FromFile(url);
        }
    }
}
