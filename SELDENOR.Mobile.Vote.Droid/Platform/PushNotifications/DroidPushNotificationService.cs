/*
 * Registers this device with the push backend through the shared PushNotificationServiceBase.
 * Subscribe saves the tags to SharedPreferences and publishes this instance through a static
 * property. It then registers the current FCM token with those tags. Tv2FirebaseInstanceIdService
 * reads the saved tags and the static instance when the token changes later, so a refreshed token
 * is re-registered with the same tags. Unsubscribe deletes the installation.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Media;
using Android.App;
using System.Linq;
using System;
using Xamarin.Forms;
using Android.Util;
using Xamarin.Forms.Platform.Android;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.PushNotification;
using Firebase.Iid;
using Firebase.Messaging;
using SELDENOR.Mobile.Vote.Droid.Platform.PushNotifications;

[assembly: Dependency(typeof(DroidPushNotificationService))]
namespace SELDENOR.Mobile.Vote.Droid.Platform.PushNotifications
{
    public class DroidPushNotificationService : PushNotificationServiceBase, IPushNotificationService
    {
        /// <summary>
        /// This explicit interface implementation forwards to the base Init, which must run before
        /// Subscribe or Unsubscribe.
        /// </summary>
        void IPushNotificationService.Init(IApplicationSettings settings, string userSID)
        {
            base.Init(settings, userSID);
        }
        public void Subscribe(string[] tags = null)
        {
            SaveTags(tags);
            try
            {
                // Setting this static reference lets later token refreshes reach this instance and
                // re-register.
                Tv2FirebaseInstanceIdService.PushNotificationService = this;
                string pnsHandle = FirebaseInstanceId.Instance.Token;
                Android.App.Application.Context.GetSharedPreferences("SELDENOR.Vote", FileCreationMode.Private);
                
                // Null tags are sent as an empty array, so the installation is registered without
                // tags.
                CreateOrUpdateInstallationAsync(pnsHandle, tags?.ToArray() ?? new string[0]);
                Log.Info("MainActivity", $"Registering...");

            }
            catch (Exception ex)
            {
                // Exceptions thrown synchronously here are logged and not rethrown, so Subscribe
                // never fails to its caller.
                Log.Info("RegisterWithGCM", ex.ToString());
            }


        }

        public void Unsubscribe()
        {
            try
            {
                DeleteInstallationAsync();
                Log.Info("MainActivity", $"UnRegistering...");

            }
            catch (Exception ex)
            {
                Log.Info("RegisterWithGCM", ex.ToString());
            }
        }

        protected override string Platform

        {
            // Tells the base class which push platform the installation belongs to.
            get { return "gcm"; }
        }




        /// <summary>
        /// The tags are stored under "tags" in the "SELDENOR.Vote" preferences, which the
        /// token-refresh path reads back. Passing null removes the stored set, and Commit writes
        /// synchronously.
        /// </summary>
        private void SaveTags(string[] tags = null)
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences("SELDENOR.Vote", FileCreationMode.Private);
            var prefEdit = prefs.Edit();
            prefEdit.PutStringSet("tags", tags);
            prefEdit.Commit();
        }
    }
}
