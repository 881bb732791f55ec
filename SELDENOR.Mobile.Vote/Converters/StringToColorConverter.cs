/*
 * Builds a Color from a hex string, optionally replacing its alpha with an opacity passed as the
 * converter parameter. It is one-way.
 */
using Xamarin.Forms;
using System;
using System.Globalization;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Color targets are accepted.
            if (targetType != typeof(Color))
            {
                throw new InvalidOperationException("The target must be a Color");
            }

            if (value != null)
            {
                var hexValue = value.ToString();

                // The parameter is an opacity from 0 to 1, parsed with the invariant culture and
                // turned into a two-digit alpha. For 0.5, 127.5 rounds to even as 128, which is
                // hex 80, so "#FF0000" becomes "#80FF0000". Only the last six characters of the
                // value are kept, so it needs at least six.
                if (parameter != null && decimal.TryParse(parameter.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal decimalValue))
                {
                    var hexValueAlpha = string.Format("{0:X2}", System.Convert.ToInt32(decimalValue * 255));
                    hexValue = $"#{hexValueAlpha}{hexValue.Substring(hexValue.Length - 6)}";
                }

                return Color.FromHex(hexValue);
            }

            // A null value gives Color.Default.
            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
