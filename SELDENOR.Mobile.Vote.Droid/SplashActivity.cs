/*
 * Launcher activity shown with the splash theme: it pauses one second and then starts
 * MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SELDENOR.Mobile.Vote.Droid
{
    [Activity(Label = "SELDENOR Live", Icon = "@drawable/icon", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The pause blocks the calling thread, and NoHistory removes this activity so Back
            // does not return to it.
            Java.Lang.Thread.Sleep(1000);
            StartActivity(typeof(MainActivity));
        }
    }
}
