/*
 * Keeps the current FCM registration token in static state and re-registers it with the push
 * backend whenever it changes. Both the legacy token-refresh callback and
 * PushHandlerService.OnNewToken call SendRegistrationToServer. That method reads the tags saved by
 * DroidPushNotificationService.Subscribe. It registers only if Subscribe has already published the
 * service instance; otherwise the token is only stored.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Firebase.Iid;

namespace SELDENOR.Mobile.Vote.Droid.Platform.PushNotifications
{
	[Service]
	[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class Tv2FirebaseInstanceIdService : FirebaseInstanceIdService
	{
		public const string TAG = "MyFirebaseIIDService";

		public static string PnsHandle { get; set; }
		public static string OldPnsHandle { get; set; }
		// Set by DroidPushNotificationService.Subscribe. While it is null, token changes are
		// recorded but not sent.
		public static DroidPushNotificationService PushNotificationService { get; set; }
		public static string[] SENDER_IDS = new string[] { "FCM_SENDER_ID_PLACEHOLDER" };

		[Obsolete]
		public override void OnTokenRefresh()
		{
			var refreshedToken = FirebaseInstanceId.Instance.Token;
			Log.Debug(TAG, "Refreshed token: " + refreshedToken);
			SendRegistrationToServer(refreshedToken);
		}
		public static void SendRegistrationToServer(string token)
		{
			// The previous token is kept before the new one overwrites it. Two calls with tokens A
			// then B leave OldPnsHandle = A and PnsHandle = B.
			OldPnsHandle = PnsHandle;
			PnsHandle = token;

			Log.Verbose(TAG, $"FCM previously Registered: {OldPnsHandle}");
			Log.Verbose(TAG, $"FCM Registered: {PnsHandle}");

			var prefs = Android.App.Application.Context.GetSharedPreferences("SELDENOR.Vote", FileCreationMode.Private);
			// An empty set is the default when Subscribe never saved tags, giving a tagless
			// registration.
			var tags = prefs.GetStringSet("tags", new string[0]);

			// Update the Azure registration using the new token on the device
			PushNotificationService?.CreateOrUpdateInstallationAsync(PnsHandle, tags.ToArray());

		}
	}
}
