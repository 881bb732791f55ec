using Android.Content;
using SELDENOR.Mobile.Vote.Helpers;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class NativeNavigationService : SELDENOR.Mobile.Core.Interfaces.INativeNavigationService
    {
        /// <summary>
        /// Only "VideoPage" is handled; any other name does nothing.
        /// </summary>
        public void Navigate(string viewName, string parameter = null)
        {
            if (viewName == "VideoPage")
            {
                StartVideoActivity(parameter);
            }
        }

        private void StartVideoActivity(string parameter)
        {
            var intent = new Intent(Forms.Context, typeof(VideoActivity));
            // The parameter reaches VideoActivity as the "parameter" string extra and may be null.
            intent.PutExtra("parameter", parameter);
            Forms.Context.StartActivity(intent);
        }
    }
}
