/*
 * Formats a credit amount with an Ft suffix, and switches to whole millions with MFt from one
 * million upward.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class QuizCreditToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A negative or too-large input makes Convert.ToUInt32 throw an OverflowException.
            var number = System.Convert.ToUInt32(value);

            if (number < 1000000)
            {
                return $"{number} Ft";
            }

            // Integer division truncates, so 2,500,000 shows as "2 MFt".
            return $"{number / 1000000} MFt";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
