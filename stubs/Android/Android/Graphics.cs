// Stand-in of Mono.Android's Android.Graphics and Android.Graphics.Drawables members the head calls.
// Paint and Canvas keep values only (nothing is drawn); bitmaps remember their source and size in bytes.
using System;
using System.IO;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);
        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);
        public static Color ParseColor(string colorString)
        {
            // Any leading '#' is stripped, so a bare "ff0000" parses, and text that is not hex
            // throws FormatException from Convert.ToUInt32. Android requires the '#', also accepts
            // color names such as "red", and throws IllegalArgumentException for anything else.
            var s = colorString?.TrimStart('#') ?? throw new Java.Lang.IllegalArgumentException("Unknown color");
            var v = Convert.ToUInt32(s, 16);
            if (s.Length == 6) v |= 0xff000000; else if (s.Length != 8) throw new Java.Lang.IllegalArgumentException("Unknown color");
            return new Color(unchecked((int)v));
        }
        public static implicit operator int(Color c) => c.ToArgb();
        public static Color Transparent => new Color(0);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Gray => new Color(136, 136, 136);
        public override string ToString() => $"#{ToArgb():X8}";
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left, Top, Right, Bottom;
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Darken, Lighten, Multiply, Screen, Add, Overlay }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp, Repeat, Mirror }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile) { X0 = x0; Y0 = y0; X1 = x1; Y1 = y1; Color0 = color0; Color1 = color1; Tile = tile; }
        public float X0 { get; } public float Y0 { get; } public float X1 { get; } public float Y1 { get; }
        public Color Color0 { get; } public Color Color1 { get; } public TileMode Tile { get; }
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill, Stroke, FillAndStroke }
        public enum Align { Left, Center, Right }
        public Color Color { get; set; } = Color.Black;
        public float StrokeWidth { get; set; }
        public int Alpha { get => Color.A; set { var c = Color; c.A = (byte)value; Color = c; } }
        public float TextSize { get; set; } = 12f;
        public Align TextAlign { get; set; }
        public bool Dither { get; set; }
        public Style PaintStyle { get; private set; }
        public Shader Shader { get; private set; }
        public void SetStyle(Style style) => PaintStyle = style;
        public Shader SetShader(Shader shader) { Shader = shader; return shader; }
        /// <summary>
        /// Ascent and Descent are fixed multiples of TextSize in this stub, unlike Android, which
        /// reads them from the typeface's font metrics.
        /// </summary>
        public float Ascent() => -0.928f * TextSize;
        public float Descent() => 0.244f * TextSize;
    }

    public class Canvas : Java.Lang.Object
    {
        public void DrawRect(Rect r, Paint paint) { }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawText(string text, float x, float y, Paint paint) { }
        public void DrawPaint(Paint paint) { }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(string source, int byteCount) { Source = source; ByteCount = byteCount; }
        public string Source { get; }
        public int ByteCount { get; }
        public override string ToString() => Source;
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Any non-null array with a positive length gives a bitmap, the offset is ignored and
        /// nothing is decoded; Android returns null when the bytes are not a decodable image.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => data == null || length <= 0 ? null : new Bitmap($"{length} bytes", length);
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? new Bitmap(pathName, (int)new FileInfo(pathName).Length) : null;
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) =>
            new Bitmap("drawable/" + (Android.Emulator.HeadResources.NameOf("Drawable", id) ?? $"0x{id:x}"), 0);
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; private set; } = new Rect();
        public ColorFilter ColorFilter { get; protected set; }
        public abstract int Opacity { get; }
        public abstract void Draw(Canvas canvas);
        public abstract void SetAlpha(int alpha);
        public abstract void SetColorFilter(ColorFilter colorFilter);
        public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) => SetColorFilter(new PorterDuffColorFilter(color, mode));
        /// <summary>
        /// OnBoundsChange runs on every call and Bounds becomes a new Rect; Android updates its
        /// existing Rect and calls onBoundsChange only when the bounds differ.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); OnBoundsChange(Bounds); }
        protected virtual void OnBoundsChange(Rect bounds) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; private set; }
        public override int Opacity => Color.A == 255 ? -1 : Color.A == 0 ? -2 : -3;
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { var c = Color; c.A = (byte)alpha; Color = c; }
        public override void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public override int Opacity => -3;
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
    }
}
