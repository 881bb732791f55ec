/*
 * Reports usage and crashes through App Center, which the constructor starts with the Analytics
 * and Crashes services. TrackSocialInteractions, TrackTiming and TrackEvent send fixed event names
 * with the caller's properties. TrackScreen and TrackException put their string into a one-entry
 * property dictionary under a fixed event name.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
namespace SELDENOR.Mobile.Vote.Droid.Platform.Monitoring
{
    using Analytics = Microsoft.AppCenter.Analytics.Analytics;
    public class AppCenterMobileAnalyticsProvider : BaseMobileAnalyticsProvider, IMobileAnalyticsProvider
    {
        public AppCenterMobileAnalyticsProvider()
        {
            // App Center is started here, so a provider must be constructed before any tracking
            // call reaches the service.
            AppCenter.Start("{APP_CENTER_APP_SECRET}",
                       typeof(Analytics), typeof(Crashes));
        }

        public void TrackSocialInteractions(string name, IDictionary<string, string> properties = null)
        {
            // The event name is always SocialInteractions; only the properties passed in tell
            // these events apart.
            Analytics.TrackEvent("SocialInteractions", properties);

        }

        public void TrackTiming(string name, IDictionary<string, string> properties = null)
        {
            Analytics.TrackEvent("Timing", properties);
        }

        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Analytics.TrackEvent("Event", properties);
        }

        public void TrackScreen(string name)
        {
            // The screen name goes into a property named name, so every screen view shares the
            // Screen event.
            Analytics.TrackEvent("Screen", new Dictionary<string, string> { { "name", name } });
        }

        public void TrackException(string exception)
        {
            Analytics.TrackEvent("Exception", new Dictionary<string, string> { { "exception", exception } });
        }

    }

}
