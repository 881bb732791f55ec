/*
 * Registered with the Xamarin.Forms DependencyService, it turns the "VideoPage" navigation request
 * into a VideoActivity launch, passing the video URL as an intent extra.
 */
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.Platform;

[assembly: Dependency(typeof(NativeNavigationService))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class NativeNavigationService : INativeNavigationService
    {
        public void Navigate(string viewName, string parameter = null)
        {
            // Any other view name is ignored without an error.
            if (viewName == "VideoPage")
            {
                StartVideoActivity(parameter);
            }
        }

        public Task NavigateToVideoPage(string url)
        {
            Navigate("VideoPage", url);
            // The task is already complete once the intent is sent; it does not wait for the
            // activity.
            return Task.CompletedTask;
        }

        private void StartVideoActivity(string parameter)
        {
            var intent = new Intent(Forms.Context, typeof(VideoActivity));
            intent.PutExtra("parameter", parameter);
            Forms.Context.StartActivity(intent);
        }
    }
}
