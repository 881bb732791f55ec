/*
 * Negates a bool for bindings in both directions, so a control can show the opposite of a true or
 * false value.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding target must be a bool, otherwise this throws before negating.
            if (targetType != typeof(bool))
            {
                throw new InvalidOperationException("The target must be a Boolean");
            }

            // A null or non-bool value makes the cast throw.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unlike Convert, this skips the target type check and only negates.
            return !(bool)value;
        }
    }
}
