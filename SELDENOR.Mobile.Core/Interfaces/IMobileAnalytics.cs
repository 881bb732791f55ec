/*
 * Declares analytics with setters for app id, name, version and installer id, plus tracking of
 * screens, events, exceptions, timings and social actions. Events default to the label "AppEvent"
 * and value 0, and timings default to the label "AppTiming".
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IMobileAnalytics
    {
        void SetAppId(string appId);
        void SetAppName(string appName);
        void SetAppVersion(string appVersion);
        void SetAppInstallerId(string appInstallerId);
        void TrackScreen(string screenName);
        void TrackEvent(string category, string action, string label = "AppEvent", long value = 0);
        void TrackException(string description, bool isFatal = false);
        void TrackTiming(string category, long value, string name, string label = "AppTiming");
        void TrackSocialInteractions(string network, string action, string target);
    }
}
