/*
 * Maps a string binding value to an image embedded in this assembly, for one-way bindings only; a
 * value that is not a string, or is empty, gives null and leaves the image empty.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    /// <summary>
    /// Turns an embedded image name (for example SELDENOR.Mobile.Vote.Images.Icons.Terms.png) into
    /// an ImageSource.
    /// </summary>
    public class StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var name = value as string;
            // Only this converter's own assembly is searched, so names of resources in other
            // assemblies do not resolve.
            return string.IsNullOrEmpty(name) ? null : ImageSource.FromResource(name, typeof(StringToImageSourceConverter).Assembly);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
