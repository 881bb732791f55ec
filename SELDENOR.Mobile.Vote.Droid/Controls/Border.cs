/*
 * Draws an outline-only rectangle around the drawable's bounds, with the colour and stroke width
 * fixed at construction. OnBoundsChange stores the bounds and Draw reuses them, so Draw needs
 * bounds to have been set first. Alpha and colour-filter requests are ignored.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    public class Border : Drawable
    {
        public Paint Paint;
        public Rect Bounds_rect;

        public override int Opacity
        {
            get { return 0; }
        }

        public Border(Color colour, int width)
        {
            Paint = new Paint();
            Paint.Color = colour;
            Paint.StrokeWidth = width;
            // Stroke style paints only the edges; without it DrawRect would fill the whole area.
            Paint.SetStyle(Paint.Style.Stroke);
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            this.Bounds_rect = bounds;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawRect(Bounds_rect, Paint);
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}
