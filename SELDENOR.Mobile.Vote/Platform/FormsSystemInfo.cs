using System;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Platform
{
    /// <summary>
    /// Forms system info.
    /// </summary>
    public class FormsSystemInfo
    {
        /// <summary>
        /// Gets the device idiom.
        /// </summary>
        /// <returns>The device idiom.</returns>
        public DeviceIdiom GetDeviceIdiom()
        {
            DeviceIdiom deviceModel;
            // Maps the Forms idiom onto the app's own enum by name. Any idiom without a member of
            // the same name becomes Unknown, and no exception is thrown.
            var success = Enum.TryParse(Device.Idiom.ToString(), out deviceModel);
            return success ? deviceModel : DeviceIdiom.Unknown;
        }

        /// <summary>
        /// Gets the device platform.
        /// </summary>
        /// <returns>The device platform.</returns>
        public DevicePlatform GetDevicePlatform()
        {
            DevicePlatform platform;
            // The same name-based mapping applies here. A RuntimePlatform string with no matching
            // DevicePlatform member gives Unknown.
            var success = Enum.TryParse(Device.RuntimePlatform, out platform);
            return success ? platform : DevicePlatform.Unknown;
        }

        /// <summary>
        /// Gets the device type.
        /// </summary>
        /// <returns>The device type.</returns>
        public virtual string GetDeviceType()
        {
            return Device.Idiom.ToString();
        }
    }
}
