using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// An image loaded from an address; ImageUrl sets Source and keeps the picture in the app's
    /// file cache.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty ImageUrlProperty = BindableProperty.Create(nameof(ImageUrl), typeof(string), typeof(CachedImage),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((CachedImage)bindable).Source = ToSource((string)newValue);
                // The picture is also kept in the app's file cache, where sharing reads it.
                if (Uri.TryCreate((string)newValue, UriKind.Absolute, out var uri) && !uri.IsFile && App.Locator != null)
                    _ = App.Locator.DataService.GetCachedFileNameAsync((string)newValue);
            });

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
