/*
 * Tells whether a bound ElementType equals the enum member named in the converter parameter, and
 * returns a bool for visibility bindings. It is one-way.
 */
using System;
using SELDENOR.Mobile.Core.Models.Config;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class ElementTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter name is parsed case-sensitively. A name that does not parse, or a null
            // value, gives false.
            if (value != null && Enum.TryParse(parameter.ToString(), out ElementType type))
            {
                return (ElementType)value == type;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
