/*
 * Scales a bound width by a factor passed as the converter parameter on every platform except iOS.
 * On iOS the width is returned unchanged. It is one-way.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class GalleryItemWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Double targets are accepted, so this converter must be bound to a double
            // property.
            if (targetType != typeof(Double))
            {
                throw new InvalidOperationException("The target must be a Double");
            }

            // On iOS the parameter is ignored entirely.
            if (Device.RuntimePlatform == Device.iOS)
                return (double)value;

            // The parameter is a factor parsed with the invariant culture. For example, 300 with
            // "0.5" gives 150.
            if (parameter != null && double.TryParse(parameter.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result))
            {
                return (double)value * result;
            }

            // A missing or unparseable factor leaves the width unscaled.
            return (double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
