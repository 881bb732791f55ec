/*
 * Turns a bound value into a bool for XAML bindings. It is true only when the value is a string
 * that parses as an absolute URI, so null and non-string values give false.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    /// <summary>
    /// True when the value is a usable absolute URL.
    /// </summary>
    public class UrlToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Uri.TryCreate(value as string, UriKind.Absolute, out _);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
