/*
 * Decides whether a bound value counts as present, returning a bool for visibility bindings. It is
 * one-way.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value as string;
            // A string must contain a non-whitespace character: "  " gives false and "a" gives
            // true.
            if (s != null)
            {
                return !string.IsNullOrWhiteSpace(s);
            }

            // Any value that is not a string counts as present when it is non-null.
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
