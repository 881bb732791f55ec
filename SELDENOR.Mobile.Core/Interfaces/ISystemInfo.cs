/*
 * Exposes the app name and version strings, the device type text, and the device's idiom and
 * platform enums.
 */
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface ISystemInfo
    {
        string GetApplicationName();
        string GetApplicationVersion();
        string GetApplicationBuildVersion();
        string GetDeviceType();
        DeviceIdiom GetDeviceIdiom();
        DevicePlatform GetDevicePlatform();
    }
}
