/*
 * Draws a circular slider for a CircularSlider element straight onto the canvas and turns circular
 * drags into value changes. Each touch move adds the swept angle to a private angle, which places
 * the thumb, and to a private fractional value, which is clamped to the element's range. Both are
 * redrawn at once, but the rounded value is written back to the element only when the finger
 * lifts. Changes to the element's Value or IsEnabled come in through the property-changed handler,
 * which either resyncs the fractional value or redraws.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Views;
using System;
using Android.Util;
using Android.Content;
using Android.Graphics;
using System.ComponentModel;
using SELDENOR.Mobile.Vote.Controls;
using Rect = Android.Graphics.Rect;

namespace SELDENOR.Mobile.Vote.Droid.Renderers
{
    public class CircularSliderRenderer : ViewRenderer<CircularSlider, Android.Views.View>
    {
        /// <summary>
        /// Thumb angle in radians in screen coordinates, where y grows downward, so -π/2 puts the
        /// thumb at the top of the circle.
        /// </summary>
        private double _angle = -Math.PI / 2;
        /// <summary>
        /// Fractional value built up during a drag; Value rounds it for the label and for the
        /// write-back on release.
        /// </summary>
        private double _value = 0;
        /// <summary>
        /// Last touch point relative to the center, moved forward on every Move so each step
        /// measures only the newest arc.
        /// </summary>
        private float _startX;
        private float _startY;

        public CircularSliderRenderer()
        {
            // Android view groups skip OnDraw by default; clearing this flag lets the override
            // below paint the slider.
            this.SetWillNotDraw(false);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CircularSlider> e)
        {
            base.OnElementChanged(e);

            // With no native control the renderer paints itself, so it copies in the element's
            // current value and requests a first draw.
            if (Control == null)
            {
                UpdateCircularSliderValue();
                Refresh();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Enabled state sets the paint alpha and decides whether the thumb is drawn, so it
            // needs a redraw.
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                Refresh();
            }
            else if (e.PropertyName == CircularSlider.ValueProperty.PropertyName)
            {
                // Only the fractional value is replaced; the thumb angle stays where it was.
                UpdateCircularSliderValue();
            }
        }

        private float CenterX
        {
            get
            {
                return Width / 2;
            }
        }

        private float CenterY
        {
            get
            {
                return Height / 2;
            }
        }

        private int Value
        {
            get
            {
                // Banker's rounding: 2.5 shows as 2 and 3.5 as 4.
                return (int)Math.Round(_value, 0, MidpointRounding.ToEven);
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Element.IsEnabled)
            {
                return false;
            }

            if (e.Action == MotionEventActions.Down)
            {
                // Down only records the starting point; nothing changes until a Move.
                _startX = e.GetX() - CenterX;
                _startY = e.GetY() - CenterY;
            }
            else if (e.Action == MotionEventActions.Move)
            {
                var endX = e.GetX() - CenterX;
                var endY = e.GetY() - CenterY;

                var startAngle = GetAngleForPoint(_startX, _startY);
                var angle = GetAngleForPoint(endX, endY) - startAngle;

                // Both angles lie between -π/2 and 3π/2, so crossing that seam gives a jump near
                // ±2π, and wrapping into [-π, π] takes the shorter way round. Example: going from
                // 4.61 rad to -1.47 rad gives a raw difference of -6.08, which becomes 2π - 6.08 ≈
                // 0.20.
                if (angle > Math.PI)
                {
                    angle = -(2 * Math.PI - angle);
                }
                else if (angle < -Math.PI)
                {
                    angle = 2 * Math.PI + angle;
                }

                _angle += angle;
                // One full turn adds Increment: with Increment 10, a quarter turn clockwise adds
                // 2.5 and a quarter turn counter-clockwise subtracts 2.5.
                _value += (angle / Math.PI / 2) * Element.Increment;

                if (_value < Element.Minimum)
                {
                    _value = Element.Minimum;
                }
                else if (_value > Element.Maximum)
                {
                    _value = Element.Maximum;
                }

                _startX = endX;
                _startY = endY;

                Refresh();
            }
            else if (e.Action == MotionEventActions.Up)
            {
                ((IElementController)Element).SetValueFromRenderer(CircularSlider.ValueProperty, Value);
            }

            // Returning true, Down included, claims the gesture so its later Move and Up events
            // keep arriving here.
            return true;
        }

        private void Refresh()
        {
            this.Invalidate();
        }

        private double GetAngleForPoint(float x, float y)
        {
            // Arctangent of y/x covers only -π/2..π/2; adding π for points left of center
            // stretches the result to -π/2..3π/2. When x is 0, the float division gives ±infinity
            // and the result is ±π/2.
            var angle = Math.Atan(y / x);

            if (x < 0)
            {
                angle += Math.PI;
            }

            return angle;
        }

        private float dpToPx(float dp, Context context)
        {
            // Converts density-independent units to pixels for the current display and truncates
            // to a whole pixel.
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, context.Resources.DisplayMetrics);
        }

        private void UpdateCircularSliderValue()
        {
            _value = Element.Value;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            Rect rect = new Rect();
            this.GetDrawingRect(rect);

            // An alpha of 179 out of 255 draws the disabled control at about 70% opacity.
            var fillCirclePaint = new Paint
            {
                Color = Element.FillColor.ToAndroid(),
                Alpha = Element.IsEnabled ? 255 : 179
            };
            fillCirclePaint.SetStyle(Paint.Style.Fill);
            canvas.DrawCircle(CenterX, CenterY, dpToPx((float)Element.Radius, Context), fillCirclePaint);

            var circlePaint = new Paint
            {
                Color = Element.CircleColor.ToAndroid(),
                StrokeWidth = dpToPx((float)Element.CircleThickness, Context),
                Alpha = Element.IsEnabled ? 255 : 179
            };
            circlePaint.SetStyle(Paint.Style.Stroke);
            // The ring uses the same radius as the fill, and its stroke is centered on that
            // radius.
            canvas.DrawCircle(CenterX, CenterY, dpToPx((float)Element.Radius, Context), circlePaint);

            // The thumb sits on the ring at _angle: Radius·cos and Radius·sin give its offset from
            // the center, converted from dp to pixels.
            if (Element.IsEnabled)
            {
                var thumbPaint = new Paint
                {
                    Color = Element.ThumbBackgroundColor.ToAndroid(),
                };
                thumbPaint.SetStyle(Paint.Style.Fill);
                canvas.DrawCircle(CenterX + dpToPx((float)(Element.Radius * Math.Cos(_angle)), Context), CenterY + dpToPx((float)(Element.Radius * Math.Sin(_angle)), Context), dpToPx((float)Element.ThumbRadius, Context), thumbPaint);

                var innerThumbPaint = new Paint
                {
                    Color = Element.ThumbBorderColor.ToAndroid(),
                    StrokeWidth = dpToPx(3, Context),
                };
                innerThumbPaint.SetStyle(Paint.Style.Stroke);
                // Same circle again, drawn as a 3 dp outline, to give the thumb a border over its
                // fill.
                canvas.DrawCircle(CenterX + dpToPx((float)(Element.Radius * Math.Cos(_angle)), Context), CenterY + dpToPx((float)(Element.Radius * Math.Sin(_angle)), Context), dpToPx((float)Element.ThumbRadius, Context), innerThumbPaint);
            }

            var paint = new Paint
            {
                Color = Element.TextColor.ToAndroid(),
                TextSize = dpToPx((float)Element.FontSize, Context),
                TextAlign = Paint.Align.Center
            };

            // Ascent is negative and descent positive, so subtracting half their sum from the
            // middle places the baseline so the glyphs are centered vertically. With ascent -30
            // and descent 8, the baseline lands 11 px below center.
            canvas.DrawText(Value.ToString(), Width / 2, (int)(Height / 2 - ((paint.Descent() + paint.Ascent()) / 2)), paint);
        }
    }
}
