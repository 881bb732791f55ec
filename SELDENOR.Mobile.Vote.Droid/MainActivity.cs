/*
 * Hosts the Xamarin.Forms application on Android as a portrait-only activity that can also be
 * opened from a link using the custom data scheme in its intent filter. OnCreate does the platform
 * setup in a fixed order: global exception hooks, Forms and other library initialization, a
 * one-time analytics setup, then loading the shared App, passing it any push text from the launch
 * intent. Messages sent through the MvvmLight messenger drive analytics startup and the
 * keep-screen-on flag. Activity results are re-raised as an event so other code can consume them.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;
using GalaSoft.MvvmLight.Messaging;
using ImageCircle.Forms.Plugin.Droid;
using Microsoft.WindowsAzure.MobileServices;
using Syncfusion.SfChart.XForms.Droid;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Messages;
using SELDENOR.Mobile.Core.ViewModels;
using SELDENOR.Mobile.Vote.Droid.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SELDENOR.Mobile.Vote.Droid.EventHandlers;
using SELDENOR.Mobile.Core;
using Android.Views.InputMethods;

namespace SELDENOR.Mobile.Vote.Droid
{
    [Activity(
        Label = "SELDENOR Live",
        Icon = "@drawable/icon",
        MainLauncher = false,
        ConfigurationChanges = ConfigChanges.Orientation,
        Theme = "@style/Theme.App")]
    [IntentFilter(
        new String[] { Intent.ActionView },
        Categories = new[] {Intent.CategoryDefault, Intent.CategoryBrowsable},
        DataScheme = "tv2vote")]
    public class MainActivity : FormsApplicationActivity
    {
        private App _runningApp;

        // Set to the most recently created instance in OnCreate, giving other code static access
        // to the running activity.
        public static MainActivity Instance
        {
            get;
            private set;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Instance = this;
            // These global handlers are detached again in OnDestroy.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            // Orientation is also listed in ConfigurationChanges, so a rotation does not recreate
            // the activity.
            RequestedOrientation = ScreenOrientation.Portrait;

            Forms.SetFlags("FastRenderers_Experimental");

            Forms.Init(this, bundle);
            DependencyService.Get<IMobileAnalyticsProvider>();

            CurrentPlatform.Init();
            new SfChartRenderer();

            // Analytics is set up only once settings arrive, because the dispatch period comes
            // from the message; unregistering inside the handler stops later settings messages
            // from initializing it again.
            Messenger.Default.Register<SettingsLoadedMessage>(
                this, 
                message =>
                {
                    MobileAnalytics.Current.Initialize(this, message.DispatchPeriod);
                    MobileAnalytics.Current.SetAppName(App.Locator.SystemInfo.GetApplicationName());
                    MobileAnalytics.Current.SetAppVersion(App.Locator.SystemInfo.GetApplicationVersion());

                    Messenger.Default.Unregister<SettingsLoadedMessage>(this);
                });

            // When launched through the link scheme, the full URI string is handed to
            // AppStartRepository before the App is built.
            if(Intent.Data != null)
            {
                AppStartRepository.SetQAMode(Intent.Data.ToString());
            }

            _runningApp = new App();
            base.LoadApplication(_runningApp);
            ImageCircleRenderer.Init();

            // Read after LoadApplication, using null-conditionals so a launch without extras
            // leaves the text null.
            _runningApp.PushNotificationText = Intent?.Extras?.GetString("TV2LivePushText");

            // Idle detection enabled lets the screen turn off; disabled keeps the screen on while
            // this window is visible.
            Messenger.Default.Register<IdleDetectionModeChangedMessage>(this, message =>
            {
                if (message.IsEnabled)
                {                
                    Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
                }
                else
                {
                    Window.AddFlags(WindowManagerFlags.KeepScreenOn);
                }
            });
        }

        // Removes the exception handlers added in OnCreate so the static events stop referencing
        // this destroyed activity.
        protected override void OnDestroy()
        {
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            base.OnDestroy();
        }

        public event EventHandler<ActivityResultEventArgs> ActivityResult;

        // Re-raises every result with its request code so subscribers can match results of
        // activities they started from here.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            ActivityResult?.Invoke(this, new ActivityResultEventArgs(requestCode, resultCode, data));
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }
    }
}
