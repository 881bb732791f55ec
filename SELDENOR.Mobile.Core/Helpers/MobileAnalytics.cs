/*
 * Static front for analytics: the static constructor resolves the analytics service, the audience
 * service and system info once from ServiceLocator, so the locator must be set up before this
 * class is first touched. Calls are forwarded to the analytics service, and screen tracking can
 * also send a "PageOpen" audience hit. Event categories, timing categories and exception
 * descriptions get a " [platform, idiom]" suffix built once at startup.
 */
using System;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using SELDENOR.Mobile.Core.Interfaces;

namespace SELDENOR.Mobile.Core.Helpers
{
    public class MobileAnalytics
    {
        private static readonly IMobileAnalytics _mobileAnalytics;
        private static readonly IGemiusService _gemiusService;
        /// <summary>
        /// Built once as "platform, idiom" from ISystemInfo.
        /// </summary>
        private static readonly string _device;

        static MobileAnalytics()
        {
            _mobileAnalytics = ServiceLocator.Current.GetInstance<IMobileAnalytics>();
            _gemiusService = ServiceLocator.Current.GetInstance<IGemiusService>();
            var system = ServiceLocator.Current.GetInstance<ISystemInfo>();
            _device = $"{system.GetDevicePlatform()}, {system.GetDeviceIdiom()}";
        }

        public static void SetAppId(string appId)
        {
            _mobileAnalytics.SetAppId(appId);
        }
        public static void SetAppName(string appName)
        {
            _mobileAnalytics.SetAppName(appName);
        }
        public static void SetAppVersion(string appVersion)
        {
            _mobileAnalytics.SetAppVersion(appVersion);
        }
        public static void SetAppInstallerId(string appInstallerId)
        {
            _mobileAnalytics.SetAppInstallerId(appInstallerId);
        }

        /// <summary>
        /// async void, so callers cannot await the audience request; the screen hit is sent before
        /// it, and the audience hit goes out only when the flag is set and the URL is not empty.
        /// </summary>
        public static async void TrackScreen(string screenName, bool isSendToGemius = false,
            string gemiusPrismUrl = null)
        {
            _mobileAnalytics.TrackScreen(screenName);
            if (isSendToGemius && !string.IsNullOrEmpty(gemiusPrismUrl))
            {
                await _gemiusService.SendAudienceAsync(gemiusPrismUrl, "PageOpen", screenName);
            }
        }

        //Add {AppID}#{Text} to the name of the screen
        //eg. TrackScreen("Test Screen", "124", "PushNotificationRead")
        //    creates "Test Screen [124#PushNotificationRead]"
        public static void TrackScreen(string screenName, string appID, uint appFunctionID,
            bool isSendToGemius = false, string gemiusPrismUrl = null)
        {
            // The function id is written in decimal: "Home", "7", 12 gives "Home [7#12]".
            TrackScreen($"{screenName} [{appID}#{appFunctionID}]", isSendToGemius, gemiusPrismUrl);
        }

        public static void TrackScreen(string screenName, string appID, string text)
        {
            // This variant never sends an audience hit.
            TrackScreen($"{screenName} [{appID}#{text}]", false, null);
        }


        public static void TrackEvent(string category, string action, string label = "AppEvent", long value = 0)
        {
            _mobileAnalytics.TrackEvent($"{category} [{_device}]", action, label, value);
        }

        public static void TrackBanner(string action, string url)
        {
            // Banner events carry no device suffix; the URL is the label and the value is 0.
            _mobileAnalytics.TrackEvent("Banner", action, url, 0);
        }

        public static void TrackException(string description, bool isFatal = false)
        {
            _mobileAnalytics.TrackException($"{description} [{_device}]", isFatal);
        }

        public static void TrackHandledException(Exception exception, string additionalInfo = "",
            [CallerMemberName] string callerName = "")
        {
            // "retry" becomes " (Additional info: retry) ", with its spaces, so it slots between
            // the caller part and the colon.
            if (!string.IsNullOrWhiteSpace(additionalInfo))
                additionalInfo = $" (Additional info: {additionalInfo}) ";

            // callerName is filled in by the compiler with the calling member's name, so it is
            // blank only if passed blank explicitly; the exception is written in full through
            // ToString, and the result is sent as non-fatal.
            TrackException(string.IsNullOrWhiteSpace(callerName)
                ? $"Handled Exception (unkown caller){additionalInfo}: {exception}"
                : $"Handled Exception (caller:{callerName}){additionalInfo}: {exception}");
        }

        public static void TrackTiming(string category, long value, string name, string label = "AppTiming")
        {
            _mobileAnalytics.TrackTiming($"{category} [{_device}]", value, name, label);
        }

        public static void TrackSocialInteractions(string network, string action, string target)
        {
            // Passed through with no device suffix.
            _mobileAnalytics.TrackSocialInteractions(network, action, target);
        }
    }
}
