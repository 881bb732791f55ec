/*
 * Picks which of a banner's two image URLs a binding shows, according to the device idiom the app
 * is running on. The converter is one-way because ConvertBack throws.
 */
using System;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Vote;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class BannerToDeviceIdiomSpecificUrlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = null;

            var banner = value as Banner;

            // A null value, or a value that is not a Banner, returns null without the idiom being
            // checked.
            if (banner != null)
            {
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        result = banner.BannerURLMobile;
                        break;
                    case TargetIdiom.Tablet:
                    case TargetIdiom.Desktop:
                        result = banner.BannerURLTablet;
                        break;
                    // Only Unsupported throws. An idiom with no case here leaves the result null.
                    case TargetIdiom.Unsupported:
                        throw new NotSupportedException("Not supported idiom");
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
