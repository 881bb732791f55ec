/*
 * Expresses an answer's credit as a percentage of its maximum credit. For example, 3 of 12 gives
 * 25.
 */
using System;
using SELDENOR.Mobile.Core.Models.SignalR;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class QuizCreditValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double currentCredit = 0;

            // Any value other than an Answer gives 0.
            if (value is Answer answer)
            {
                // Both operands are converted to double before dividing, so fractional percentages
                // such as 33.33 survive.
                currentCredit = (double)answer.Credit / (double)answer.AnswerMaxCredit * 100.0;
            }

            return currentCredit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
