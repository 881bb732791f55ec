using Android.Graphics.Drawables;
using Android.Graphics;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    /// <summary>
    /// Draws only the outline of its bounds. Alpha and colour filter requests are ignored.
    /// </summary>
    public class Border : Drawable
    {
        public Paint Paint;
        public Rect Bounds_rect;

        public Border(Color colour, int width)
        {
            Paint = new Paint();
            Paint.Color = colour;
            Paint.StrokeWidth = width;
            // A stroke is centred on the rectangle's edge, so half the width falls outside the
            // bounds.
            Paint.SetStyle(Paint.Style.Stroke);
        }

        public override int Opacity
        {
            get
            {
                return 0;
            }
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            // Draw reads this rectangle, so bounds must be set before the first draw.
            Bounds_rect = bounds;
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
