using Android.Graphics;
using Android.Media;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SELDENOR.Mobile.Vote.Droid.Effects
{
    public partial class SliderEffect : PlatformEffect
    {
        /// <summary>
        /// Detaching leaves the native control unchanged.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
