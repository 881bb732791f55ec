/*
 * Returns one of three per-platform values according to the platform the app is running on.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Helpers
{
    public static class DeviceHelper
    {
        public static T OnPlatform<T>(T ios, T android, T win, T defaultValue = default(T))
        {
            var value = defaultValue;

            // For example, OnPlatform(10, 12, 14) returns 12 on Android. Any platform other than
            // iOS, Android or UWP gets defaultValue, which is 0 for int when omitted.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    value = ios;
                    break;
                case Device.Android:
                    value = android;
                    break;
                case Device.UWP:
                    value = win;
                    break;
                default:
                    value = defaultValue;
                    break;
            }
            return value;
        }
    }
}
