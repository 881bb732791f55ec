/*
 * Plays a video full screen in landscape from a URI string passed in the intent's "parameter"
 * extra, with standard media controls. It records a screen view on creation and a play event once
 * playback starts. It closes itself when playback completes or when a ContentReceivedMessage
 * arrives.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using GalaSoft.MvvmLight.Messaging;
using SELDENOR.Mobile.Core;
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Vote.Droid
{
    [Activity(Label = "VIDEÓ")]
    public class VideoActivity : Activity
    {
        private VideoView videoView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var parameter = this.Intent.GetStringExtra("parameter");

            this.RequestedOrientation = ScreenOrientation.Landscape;

            this.SetContentView(Resource.Layout.VideoActivity);
            this.ActionBar.Hide();

            this.SetupVideoView(parameter);

            Core.Helpers.MobileAnalytics.TrackScreen("Video", false, null);

            // Calls base.Finish, not the override, so the action bar is not shown again on this
            // path.
            Messenger.Default.Register<ContentReceivedMessage>(this, message =>
            {
                Messenger.Default.Unregister<ContentReceivedMessage>(this);
                base.Finish();
            });
        }

        private void SetupVideoView(string source)
        {
            this.videoView = this.FindViewById<VideoView>(Resource.Id.videoView);

            // Goes through the overridden Finish, which shows the action bar after finishing.
            this.videoView.Completion += (object sender, System.EventArgs args) =>
            {
                this.Finish();
            };

            var mediaController = new MediaController(this);
            mediaController.SetAnchorView(this.videoView);

            this.videoView.SetMediaController(mediaController);
            this.videoView.RequestFocus();
            this.videoView.PostInvalidateDelayed(100);

            // Playback starts only after the source is prepared; the source string is used as the
            // event label with value 0.
            this.videoView.Prepared += (s, e) =>
            {
                this.videoView.Start();
                Core.Helpers.MobileAnalytics.TrackEvent("UX", "VideoPlayed", source, 0);
            };

            var uri = Android.Net.Uri.Parse(source);
            // Set last, so the Prepared handler is attached before preparation of the source
            // begins.
            this.videoView.SetVideoURI(uri);
        }

        public override void Finish()
        {
            base.Finish();
            this.ActionBar.Show();
        }
    }
}
