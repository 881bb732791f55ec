/*
 * Gives an image renderer a press effect and click notifications. When an element is attached, it
 * builds two zero-length scale animations pivoting on the image's center and hooks the native
 * view's touch events. A press shrinks the image to 98% and raises SendClick, and a release
 * restores full size and raises SendClicked; both notifications go only to a ClickableImage.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Graphics;
using System;
using Xamarin.Forms.Platform.Android;
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Droid.Renderers
{
    public class ClickableImageRenderer : ImageRenderer
    {
        private ScaleAnimation _scaleInAnimation;
        private ScaleAnimation _scaleOutAnimation;

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                // Duration 0 applies the scale at once, and FillAfter keeps it after the animation
                // ends, so the image stays shrunk while pressed.
                _scaleInAnimation = new ScaleAnimation(1f, 0.98f, 1f, 0.98f, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
                {
                    Interpolator = new LinearInterpolator(),
                    Duration = 0,
                    FillAfter = true,
                    FillEnabled = true
                };
                _scaleOutAnimation = new ScaleAnimation(0.98f, 1f, 0.98f, 1f, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
                {
                    Interpolator = new LinearInterpolator(),
                    Duration = 0,
                    FillAfter = true,
                    FillEnabled = true
                };

                // Unsubscribing first means the handler stays attached once if the element changes
                // again on the same control.
                Control.Touch -= OnControlTouch;
                Control.Touch += OnControlTouch;
            }
        }

        private void OnControlTouch(object sender, TouchEventArgs e)
        {
            if (!Element.IsEnabled)
            {
                return;
            }
            // Null for an image that is not a ClickableImage; the scale animations still run and
            // only the notifications are skipped.
            var clickableImage = Element as ClickableImage;

            if (e.Event.Action == MotionEventActions.Down)
            {
                Control.StartAnimation(_scaleInAnimation);
                if (clickableImage != null)
                {
                    clickableImage.SendClick();
                }
            }
            else if (e.Event.Action == MotionEventActions.Up)
            {
                Control.StartAnimation(_scaleOutAnimation);
                clickableImage?.SendClicked();
            }
        }
    }
}
