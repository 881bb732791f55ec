/*
 * Supplies Android-specific app and device details to the shared ISystemInfo, extending the Forms
 * implementation. Version data is read from the installed package's PackageInfo, and the device
 * type from the build properties.
 */
using Android.Content.PM;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.Platform;
using Xamarin.Forms;

[assembly: Dependency(typeof(DroidSystemInfo))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidSystemInfo : SELDENOR.Mobile.Vote.Platform.FormsSystemInfo, ISystemInfo
    {
        public string GetApplicationName()
        {
            // The result is the fixed label, a space, and the version name, e.g. "SELDENOR Live
            // {versionName}".
            return string.Format("{0} {1}", "SELDENOR Live", GetApplicationVersion());
        }

        public string GetApplicationVersion()
        {
            // This is the user-visible version name from the package manifest.
            return Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName;
        }

        public string GetApplicationBuildVersion()
        {
            // This is the integer version code, returned as text, and it is separate from the
            // version name above.
            return Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionCode.ToString();
        }

        public override string GetDeviceType()
        {
            // Replaces the base device type with the manufacturer and model joined by a space.
            return string.Format("{0} {1}", Android.OS.Build.Manufacturer, Android.OS.Build.Model);
        }
    }
}
