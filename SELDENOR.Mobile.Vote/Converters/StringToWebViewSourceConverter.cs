/*
 * Wraps a string in a UrlWebViewSource for one-way bindings such as WebView.Source; ConvertBack is
 * not supported.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    /// <summary>
    /// Turns an address into a WebViewSource; null stays null.
    /// </summary>
    public class StringToWebViewSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var url = value as string;
            // An empty string, or a value that is not a string, also gives null; any other text is
            // used as the address unchecked.
            return string.IsNullOrEmpty(url) ? null : new UrlWebViewSource { Url = url };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
