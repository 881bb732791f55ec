using Android.App;
using Android.Content.PM;
using Android.OS;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Vote.Droid.Platform;
using SELDENOR.Mobile.Vote.Platform;
using Xamarin.Forms;

[assembly: Dependency(typeof(DroidSystemInfo))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidSystemInfo : FormsSystemInfo, ISystemInfo
    {
        public new string GetApplicationName()
        {
            return $"{"SELDENOR Live"} {GetApplicationVersion()}";
        }

        public new string GetApplicationVersion()
        {
            return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName;
        }

        public string GetApplicationBuildVersion()
        {
            return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionCode.ToString();
        }

        public override string GetDeviceType()
        {
            return $"{Build.Manufacturer} {Build.Model}";
        }
    }
}
