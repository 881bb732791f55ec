/*
 * Sends each tracking call to up to three sinks: Firebase Analytics, the provider taken from
 * App.Locator, and, for screens and events, the Gemius audience SDK. One instance is shared
 * through Current, created lazily under a lock. The Firebase handle is static and stays null until
 * Initialize runs, so every earlier Firebase call is skipped by the null-conditional operator,
 * while provider and Gemius calls still go out. Event arguments are turned into positional "param"
 * keys by two helpers, one building an Android Bundle for Firebase and one a dictionary for the
 * provider.
 */
using Android.Content;
using System;
using Android.Util;
using System.Collections.Generic;
using SELDENOR.Mobile.Core.Interfaces;

namespace SELDENOR.Mobile.Vote.Droid.Analytics
{
    public sealed class MobileAnalytics : IMobileAnalytics
    {
        /// <summary>
        /// Volatile so a thread passing the unlocked null check in Current sees a fully constructed
        /// instance.
        /// </summary>
        private static volatile MobileAnalytics instance;
        /// <summary>
        /// Shared by all callers and set only by Initialize; until then every analytics?. call does
        /// nothing.
        /// </summary>
        private static Firebase.Analytics.FirebaseAnalytics analytics;
        private static object syncRoot = new Object();
        /// <summary>
        /// Read once, when the type is first used, so App.Locator must be ready by then; its calls
        /// below have no null check.
        /// </summary>
        private static IMobileAnalyticsProvider _mobileAnalyticsProvider = App.Locator.MobileAnalyticsProvider;

        public static MobileAnalytics Current
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance between the outer check and taking the lock.
                        if (instance == null)
                            instance = new MobileAnalytics();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Takes Firebase from the application context rather than the passed context, then sets
        /// Gemius logging, hit host and script identifier before any Gemius event is sent.
        /// </summary>
        public void Initialize(Context context, int period = 10)
        {
            analytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(context.ApplicationContext);
            Com.Gemius.Sdk.Config.LoggingEnabled = true;
            Com.Gemius.Sdk.Audience.AudienceConfig.Singleton.HitCollectorHost = "https://gahu.hit.gemius.pl";
            Com.Gemius.Sdk.Audience.AudienceConfig.Singleton.ScriptIdentifier = "YOUR_GEMIUS_SCRIPT_IDENTIFIER";
        }

        public void SetAppId(string appId)
        {
            analytics?.SetUserId(appId);
        }

        public void SetAppName(string appName)
        {
            analytics?.SetUserProperty("AppName", appName);
        }

        public void SetAppVersion(string appVersion)
        {
            analytics?.SetUserProperty("AppVersion", appVersion);
            Com.Gemius.Sdk.Config.SetAppInfo("SELDENOR Live", appVersion);
        }

        public void SetAppInstallerId(string appInstallerId)
        {
            analytics?.SetUserProperty("AppInstallerId", appInstallerId);
        }

        public void SetScreenResolution(int width, int height)
        {
            // For example, width 1080 and height 1920 give "1080x1920".
            analytics?.SetUserProperty("ScreenResolution", string.Format("{0}x{1}", width, height));
        }

        public void SetViewportSize(string viewportSize)
        {
            analytics?.SetUserProperty("ViewPortSize", viewportSize);
        }

        public void SetScreenColors(string screenColors)
        {
            analytics?.SetUserProperty("ScreenColors", screenColors);
        }

        public void SetLanguage(string language)
        {
            analytics?.SetUserProperty("Language", language);
        }
        
        public void TrackScreen(string screenName)
        {
            // Firebase ties the screen to the activity the CurrentActivity plugin reports at call
            // time.
            analytics?.SetCurrentScreen(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, screenName, null);
            _mobileAnalyticsProvider.TrackScreen(screenName);
            
            // Gemius gets a full page view with the screen name under "typology".
            TrackGemiusEvent(Com.Gemius.Sdk.Audience.BaseEvent.EventType.FullPageview, new Dictionary<string, string>
            {
                { "typology", screenName }
            });
        }

        public void TrackEvent(string category, string action, string label = "AppEvent", long value = 0)
        {
            // The Firebase event is named by action; TrackEvent("Vote", "Submit") sends param0 =
            // "Vote", param1 = "AppEvent", param2 = "0".
            analytics?.LogEvent(action, CreateBundleParameters(category, label, value));
            _mobileAnalyticsProvider.TrackEvent(action, CreateStringBundleParameters(category, label, value));
            
            // Unlike Firebase and the provider, Gemius gets named keys rather than positional
            // ones.
            TrackGemiusEvent(Com.Gemius.Sdk.Audience.BaseEvent.EventType.Action, new Dictionary<string, string>
            {
                { "category", category },
                { "action", action },
                { "label", label },
                { "value", value.ToString() }
            });
        }

        public void TrackException(string description, bool isFatal = false)
        {
            // Only the provider records exceptions; Firebase and Gemius get nothing here.
            _mobileAnalyticsProvider.TrackException(description);
        }

        public void TrackTiming(string category, long value, string name, string label = "AppTiming")
        {
            analytics?.LogEvent(name, CreateBundleParameters(category, label, value));
            _mobileAnalyticsProvider.TrackTiming(name, CreateStringBundleParameters(category, label, value));
        }

        public void TrackSocialInteractions(string network, string action, string target)
        {
            // Network becomes param0 and target param1 under an event named by action.
            analytics?.LogEvent(action, CreateBundleParameters(network, target));
            _mobileAnalyticsProvider.TrackSocialInteractions(action, CreateStringBundleParameters(network, target));
        }

        private void TrackGemiusEvent(Com.Gemius.Sdk.Audience.BaseEvent.EventType eventType, IDictionary<string, string> parameters)
        {
            // Any Gemius failure is only logged under the tag "SendGemiusEvent", so the Firebase
            // and provider calls made before it still stand.
            try
            {
                var audienceEvent = new Com.Gemius.Sdk.Audience.AudienceEvent(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext);
                audienceEvent.SetEventType(eventType);
                audienceEvent.ExtraParameters = parameters;
                audienceEvent.SendEvent();
            }
            catch (Exception e)
            {
                Log.Info("SendGemiusEvent", e.Message);
            }
        }

        /// <summary>
        /// Each value goes under "param" and its place, so (category, label, 5) gives param0 =
        /// category, param1 = label and param2 = "5". A null value throws in ToString.
        /// </summary>
        private Android.OS.Bundle CreateBundleParameters(params object[] parameters)
        {
            var bundle = new Android.OS.Bundle();

            foreach (var parameter in parameters)
            {
                // The key count before each insert is the next index, so repeated values still get
                // distinct keys.
                bundle.PutString("param" + bundle.KeySet().Count, parameter.ToString());
            }

            return bundle;
        }

        /// <summary>
        /// Same "param" keys by place as the Firebase bundle.
        /// </summary>
        private IDictionary <string, string> CreateStringBundleParameters(params object[] parameters)
        {
            var bundle = new Dictionary<string, string>();

            foreach (var parameter in parameters)
            {
                // The dictionary count gives the same numbering: three values give param0, param1
                // and param2.
                bundle["param" + bundle.Count] = parameter.ToString();
            }

            return bundle;
        }

        #region Public members

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // A false argument comes from the finalizer, where the Firebase object is not touched.
            if (disposing)
            {
                // Dispose of managed resources.
                analytics?.Dispose();
            }

            // Set even when disposing is false, so a later Dispose call returns at once.
            disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~MobileAnalytics()
        {
            Dispose(false);
        }
        #endregion
    }
}
