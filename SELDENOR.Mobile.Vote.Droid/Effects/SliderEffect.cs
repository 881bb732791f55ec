/*
 * Tints an Android SeekBar: the progress track with RGB 85,57,96 and the thumb with RGB
 * 253,64,153. SrcIn keeps each drawable's shape but replaces its colour. The control must be a
 * SeekBar or the cast throws, and detaching leaves the tint in place.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using ASeekBar = Android.Widget.SeekBar;
using Android.Graphics;

namespace SELDENOR.Mobile.Vote.Droid.Effects
{
    public class SliderEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var slider = (ASeekBar)Control;
            slider.ProgressDrawable.SetColorFilter(Xamarin.Forms.Color.FromRgb(85,57,96).ToAndroid(), PorterDuff.Mode.SrcIn);
            slider.Thumb.SetColorFilter(new PorterDuffColorFilter(Xamarin.Forms.Color.FromRgb(253, 64, 153).ToAndroid(), PorterDuff.Mode.SrcIn));
        }

        protected override void OnDetached()
        {
        }
    }

}
