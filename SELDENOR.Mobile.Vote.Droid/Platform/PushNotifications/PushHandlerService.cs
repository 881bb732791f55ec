/*
 * Android service that receives FCM callbacks. A new token is handed to
 * Tv2FirebaseInstanceIdService so the backend registration is updated. An incoming message with a
 * non-empty "message" data field becomes a system notification. The same message is also shown as
 * an in-app alert when MainActivity is alive. Messages without that field are written to the error
 * log as key=value lines.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;

namespace SELDENOR.Mobile.Vote.Droid.Platform.PushNotifications
{
    [Android.App.Service]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]	
	public class PushHandlerService : FirebaseMessagingService
	{
		// The same id is used by the notification builder and the channel created on Android 8+,
		// so the two must match.
		public const string DefaultChannel = "hu.seldenor.live";
		
		public PushHandlerService() 
		{
			Log.Info(Tv2FirebaseInstanceIdService.TAG, $"PushHandlerService() constructor");
		}

		// The Android runtime uses this constructor when it wraps an existing Java instance of the
		// service.
		protected PushHandlerService(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Log.Info(Tv2FirebaseInstanceIdService.TAG, $"PushHandlerService() constructor");
		}

		public override void OnNewToken(string pnsHandle)
		{
			Tv2FirebaseInstanceIdService.SendRegistrationToServer(pnsHandle);
		}
		
		public override void OnMessageReceived(RemoteMessage remoteMessage)
		{
			Log.Info(Tv2FirebaseInstanceIdService.TAG, "FCM Message Received!");

			var message = new StringBuilder();
			// Null-conditional access makes a missing message or data map produce an empty dump
			// instead of throwing.
			if ((remoteMessage?.Data?.Keys?.Any()) ?? false)
			{
				foreach (var key in remoteMessage.Data.Keys)
				{
					message.AppendLine($"{key}={remoteMessage.Data[key]}");

				}
			}

			string text = null;
			// text stays null when there is no data or no "message" key, which sends the message
			// to the error log.
			remoteMessage?.Data?.TryGetValue("message", out text);
			if (!string.IsNullOrEmpty(text))
			{
				this.CreateNotification("SELDENOR Live", text);
			}
			else
			{
				Log.Error(Tv2FirebaseInstanceIdService.TAG, message.ToString());
			}

		}

		void CreateNotification(string title, string text)
		{
			var intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
			// MainActivity can read the pushed text from this extra when the notification is
			// tapped.
			intent.PutExtra("TV2LivePushText", text);

            // The request code comes from the current tick count, so each notification usually
            // gets its own PendingIntent instead of reusing an earlier one with the same intent.
            // Explicit mutability is required on Android 12 and later.
            var pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, DateTime.Now.Ticks.GetHashCode(), intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

				var notificationManager = Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService) as NotificationManager;
				var builder = new NotificationCompat.Builder(Android.App.Application.Context, DefaultChannel)
					.SetAutoCancel(true)
					.SetContentTitle(title)
					.SetContentText(text)
					.SetContentIntent(pendingIntent)
					.SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate))
					.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Alarm))
					.SetSmallIcon(Resource.Drawable.seldenor_logo);
			// The large icon is decoded from the same drawable as the small icon.
			builder.SetLargeIcon(BitmapFactory.DecodeResource(base.Resources, Resource.Drawable.seldenor_logo));

			// On Lollipop and later, this replaces the small icon set above with a high-contrast
			// variant, since the last SetSmallIcon before Build wins.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				builder.SetSmallIcon(Resource.Drawable.seldenor_logo_high_contrast);
			}

			string name = "seldenor-live";
					// On Android 8+, a notification only shows if its channel exists, so the
					// channel is registered before Notify on every message.
					if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
					{
						var importance = NotificationImportance.High;
						NotificationChannel channel = new NotificationChannel(DefaultChannel, name, importance);
						channel.EnableVibration(true);
						notificationManager.CreateNotificationChannel(channel);
					}

					var notification = builder.Build();

			// A tick-based id keeps new notifications from replacing earlier ones in the tray.
			int notificationId = DateTime.Now.Ticks.GetHashCode();
			notificationManager.Notify(notificationId, notification);

			// The in-app dialog is shown in addition to the system notification, not instead of
			// it.
			ShowNotificationDialog(title, text);

		}

		void ShowNotificationDialog(string title, string text)
		{
			// The alert needs a live activity. RunOnUiThread is used because FCM delivers messages
			// on a background thread.
			if (MainActivity.Instance == null || MainActivity.Instance.IsDestroyed)
				return;

			MainActivity.Instance.RunOnUiThread(() =>
			{
				var builder = new AlertDialog.Builder(MainActivity.Instance);
				AlertDialog alertDialog = builder.Create();
				alertDialog.SetTitle(title);
				alertDialog.SetMessage(text);
				alertDialog.SetButton("OK", (sender, e) =>
				{
					alertDialog.Dismiss();
				});

				alertDialog.Show();
			});
		}


	}
}
