/*
 * Exposes the application name from the system info service for display, and records an analytics
 * screen view each time the page starts.
 */
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        private readonly ISystemInfo _systemInfo;

        public AboutViewModel(ISystemInfo systemInfo)
        {
            _systemInfo = systemInfo;
        }

        public string ApplicationName
        {
            get { return _systemInfo.GetApplicationName(); }
        }

        public override void OnStart()
        {
            base.OnStart();

            MobileAnalytics.TrackScreen("AboutPage");
        }
    }
}
