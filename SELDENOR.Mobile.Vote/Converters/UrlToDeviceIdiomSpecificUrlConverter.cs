using System;
using SELDENOR.Mobile.Core.Utils;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    /// <summary>
    /// Gives the image address for the device (UrlUtils.CreateDeviceIdiomSpecificUrl) as text, or
    /// an ImageSource when the target is an ImageSource (Image.Source).
    /// </summary>
    public class UrlToDeviceIdiomSpecificUrlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var url = (value as string).CreateDeviceIdiomSpecificUrl();
            if (string.IsNullOrWhiteSpace(url))
                return null;

            if (targetType == typeof(ImageSource))
                return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? ImageSource.FromUri(uri) : ImageSource.FromFile(url);

            return url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
