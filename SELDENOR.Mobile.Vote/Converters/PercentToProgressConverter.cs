/*
 * Turns a percentage into the fraction a progress bar takes, so 45 becomes 0.45. Values above 100
 * give fractions above 1. It is one-way.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class PercentToProgressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToDouble(value) / 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
