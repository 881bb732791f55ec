// Stand-in of Mono.Android's Android.Views (View, ViewGroup, MotionEvent, LayoutInflater, Window...) and
// Android.Views.Animations members the head calls. Views keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Emulator;
using Android.Graphics;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private readonly List<EventHandler<TouchEventArgs>> _touch = new List<EventHandler<TouchEventArgs>>();
        public View(Context context) { Context = context ?? Xamarin.Forms.Forms.Context ?? Android.App.Application.Context; }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewStates Visibility { get; set; } = ViewStates.Visible;
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool WillNotDraw { get; private set; }
        public bool Focused { get; private set; }
        public Android.Views.Animations.Animation Animation { get; private set; }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch { add => _touch.Add(value); remove => _touch.Remove(value); }
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        internal bool HasClickOrTouch => Click != null || _touch.Count > 0;

        public void Layout(int l, int t, int r, int b)
        {
            int ol = Left, ot = Top, or = Right, ob = Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            if (ol != l || ot != t || or != r || ob != b)
            {
                if (or - ol != r - l || ob - ot != b - t) OnSizeChanged(r - l, b - t, or - ol, ob - ot);
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, ol, ot, or, ob));
            }
        }

        public void GetDrawingRect(Rect outRect) { outRect.Left = 0; outRect.Top = 0; outRect.Right = Width; outRect.Bottom = Height; }
        public void Invalidate() { }
        public void PostInvalidateDelayed(long delayMilliseconds) { }
        /// <summary>
        /// This always succeeds and Focused is never cleared, whereas Android returns false for a
        /// view that is not focusable or not visible.
        /// </summary>
        public bool RequestFocus() { Focused = true; return true; }
        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;
        public void StartAnimation(Android.Views.Animations.Animation animation) => Animation = animation;
        /// <summary>
        /// The color is ignored and Background keeps its value, unlike Android, which installs a
        /// ColorDrawable of that color as the background.
        /// </summary>
        public void SetBackgroundColor(Color color) { }
        public virtual bool PerformClick() { if (Click == null) return false; Click(this, EventArgs.Empty); return true; }
        public bool Post(Action action) { AndroidDevice.Require().Post(action); return true; }

        public T FindViewById<T>(int id) where T : View => FindView(id) as T;
        /// <summary>
        /// An id of -1 matches any view whose Id was never set, since Id starts at -1; Android's
        /// findViewById returns null for NO_ID (-1).
        /// </summary>
        internal virtual View FindView(int id) => Id == id ? this : null;

        // A touch goes to the Touch handlers; if none handles it, to OnTouchEvent (which clicks on Up).
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touch.Count > 0)
            {
                var args = new TouchEventArgs(true, e);
                foreach (var h in _touch.ToArray()) h(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>
        /// A view counts as clickable only when a Click handler is attached; Android uses the
        /// view's clickable flag, which can be set without a listener.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && Click != null) { PerformClick(); return true; }
            return Click != null;
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }

        // One line for the text screen (empty when the view shows nothing worth printing).
        internal virtual string Describe() => null;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int l, int t, int r, int b, int ol, int ot, int or, int ob) { Left = l; Top = t; Right = r; Bottom = b; OldLeft = ol; OldTop = ot; OldRight = or; OldBottom = ob; }
            public int Left { get; } public int Top { get; } public int Right { get; } public int Bottom { get; }
            public int OldLeft { get; } public int OldTop { get; } public int OldRight { get; } public int OldBottom { get; }
        }
    }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        /// <summary>
        /// A child that already has a parent is silently moved here; Android throws
        /// IllegalStateException until the child is removed from its old parent.
        /// </summary>
        public virtual void AddView(View child) { child.Parent?.RemoveView(child); _children.Add(child); child.Parent = this; }
        public virtual void RemoveView(View child) { if (_children.Remove(child)) child.Parent = null; }
        public virtual void RemoveAllViews() { foreach (var c in _children) c.Parent = null; _children.Clear(); }
        public void SetClipChildren(bool clipChildren) { }
        internal IEnumerable<View> Children => _children;
        internal override View FindView(int id) => base.FindView(id) ?? _children.Select(c => c.FindView(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float _x, _y;
        private MotionEvent(MotionEventActions action, float x, float y) { Action = action; _x = x; _y = y; }
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);
        public MotionEventActions Action { get; }
        public float GetX() => _x;
        public float GetY() => _y;
    }

    [Flags] public enum GravityFlags { NoGravity = 0, Left = 3, Top = 48, Right = 5, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, FillVertical = 112, FillHorizontal = 7, Fill = 119, Start = 8388611, End = 8388613 }

    public static class ViewConfiguration
    {
        public static float ScrollFriction => 0.015f;
    }

    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192 }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    // Inflates the head's layout XML (see Android.Emulator.HeadResources): each element becomes the
    // Android.Widget / Android.Views / Android.Webkit stand-in of that name (a plain View or ViewGroup
    // when there is none), and android:id="@+id/name" gets Resource.Id.name.
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        private readonly Context _context;
        private LayoutInflater(Context context) { _context = context; }
        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(HeadResources.LayoutXml(resource));
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        private View Create(XElement e)
        {
            var name = e.Name.LocalName;
            var type = name.Contains('.')
                ? typeof(View).Assembly.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) || (t.Name == name.Split('.').Last() && typeof(View).IsAssignableFrom(t)))
                : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
            bool hasChildren = e.Elements().Any();
            if (type == null || !typeof(View).IsAssignableFrom(type) || type.IsAbstract) type = hasChildren ? typeof(ViewGroup) : typeof(View);
            var view = (View)Activator.CreateInstance(type, _context);
            var id = (string)e.Attribute(A + "id");
            if (id != null) view.Id = HeadResources.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
            var text = (string)e.Attribute(A + "text");
            // The text attribute is used literally, so a "@string/..." reference shows as written
            // rather than being resolved as Android would.
            if (text != null && view is Android.Widget.TextView tv) tv.Text = text;
            if (view is ViewGroup g) foreach (var c in e.Elements()) g.AddView(Create(c));
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IntPtr windowToken, int flags) => true;
    }
}

namespace Android.Views.Animations
{
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }
    public interface IInterpolator { float GetInterpolation(float input); }
    public class LinearInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => input; }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public bool FillEnabled { get; set; }
        public IInterpolator Interpolator { get; set; }
    }

    public class ScaleAnimation : Animation
    {
        /// <summary>
        /// The pivot arguments are ignored and nothing is animated; only the scale values are kept
        /// for reading back.
        /// </summary>
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        { FromX = fromX; ToX = toX; FromY = fromY; ToY = toY; }
        public float FromX { get; } public float ToX { get; } public float FromY { get; } public float ToY { get; }
    }
}
