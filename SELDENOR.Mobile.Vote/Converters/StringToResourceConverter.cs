using System;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    /// <summary>
    /// Looks the value up as a key in the application resources (for example
    /// FacebookBackgroundColor); an unknown key gives null.
    /// </summary>
    public class StringToResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object resource = null;
            if (value is string key)
                Application.Current?.Resources?.TryGetValue(key, out resource);
            return resource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
