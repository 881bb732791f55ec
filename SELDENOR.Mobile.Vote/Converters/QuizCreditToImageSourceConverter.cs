/*
 * Chooses a door image from the embedded gameshow images according to a quiz credit amount. It is
 * one-way.
 */
using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class QuizCreditToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed double qualifies. An integer or null gives no image.
            if(!(value is double credit))
            {
                return null;
            }
            // The thresholds are checked in ascending order, and the last one met wins. For
            // example, 12 passes 2, 4, 6 and 10, giving MoneyDoor-04. Anything below 2 stays
            // EmptyDoor.
            var imageName = "EmptyDoor";
            if (credit >= 2) { imageName = "MoneyDoor-01"; }
            if (credit >= 4) { imageName = "MoneyDoor-02"; }
            if (credit >= 6) { imageName = "MoneyDoor-03"; }
            if (credit >= 10) { imageName = "MoneyDoor-04"; }
            if (credit >= 16) { imageName = "MoneyDoor-05"; }
            if (credit >= 30) { imageName = "MoneyDoor-06"; }
            return ImageSource.FromResource($"SELDENOR.Mobile.Vote.Images.Gameshow.{imageName}.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
