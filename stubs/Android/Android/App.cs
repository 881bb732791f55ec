// Stand-in of Mono.Android's Android.App members the head calls: Activity, its attributes, ActionBar,
// Application, notifications, PendingIntent, AlertDialog, Service. Activities run on the AndroidDevice.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Emulator;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : Context
    {
        private ActionBar _actionBar;
        internal View ContentView;
        internal bool Created, Started, Stopped;

        public Intent Intent { get; set; } = new Intent();
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public Window Window { get; } = new Window();
        /// <summary>
        /// ActionBar is never null in this stub, unlike Android, where it is null when the window's
        /// theme has no action bar.
        /// </summary>
        public ActionBar ActionBar => _actionBar ??= new ActionBar();
        public string Title { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        internal bool NoHistory => ActivityAttr?.NoHistory == true;
        internal ActivityAttribute ActivityAttr => (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate(Bundle b) { Created = true; OnCreate(b); }
        internal void PerformStart() { if (Started && !Stopped) return; if (Started) OnRestart(); Started = true; Stopped = false; OnStart(); OnResume(); }
        internal void PerformStop() { if (Stopped || !Started) return; Stopped = true; OnPause(); OnStop(); }
        internal void PerformDestroy() { IsDestroyed = true; OnDestroy(); }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public override void StartActivity(Intent intent) => AndroidDevice.Require().StartActivity(intent, this, null);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidDevice.Require().StartActivity(intent, this, requestCode);

        public void SetContentView(int layoutResId) => ContentView = LayoutInflater.FromContext(this).Inflate(layoutResId, null, false);
        public void SetContentView(View view) => ContentView = view;
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);
        public View FindViewById(int id) => ContentView?.FindViewById<View>(id);

        public virtual void Finish() => AndroidDevice.Require().Finish(this);
        public void RunOnUiThread(Action action) => AndroidDevice.Require().RunOnUiThread(action);
    }

    public class Application : Context
    {
        private static Context _context;
        // The application context of the head's process.
        public static Context Context => _context ??= new Application();
        internal static void Reset() => _context = null;
        public override Context ApplicationContext => Context;
    }

    public class Service : Context
    {
        public Service() { }
        public Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }

    public class ActionBar : Java.Lang.Object
    {
        private readonly ViewGroup _custom = new ViewGroup(null);
        public bool IsShowing { get; private set; } = true;
        public string Title { get; set; }
        public Android.Graphics.Drawables.Drawable Icon { get; private set; }
        public bool DisplayShowCustomEnabled { get; private set; }
        public View CustomView => _custom.ChildCount > 0 ? _custom.GetChildAt(0) : null;
        public void Hide() => IsShowing = false;
        public void Show() => IsShowing = true;
        public void SetDisplayShowCustomEnabled(bool enabled) => DisplayShowCustomEnabled = enabled;
        public void SetCustomView(View view) => SetCustomView(view, null);
        public void SetCustomView(View view, LayoutParams layoutParams) { _custom.RemoveAllViews(); if (view != null) { view.LayoutParameters = layoutParams; _custom.AddView(view); } }
        public void SetIcon(Android.Graphics.Drawables.Drawable icon) => Icon = icon;

        public class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    [Flags] public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent, PendingIntentFlags flags) { Intent = new Intent(intent); Flags = flags; }
        internal Intent Intent { get; }
        internal PendingIntentFlags Flags { get; }
        internal bool Used;
        /// <summary>
        /// This stub builds a new PendingIntent on every call and ignores the context, the request
        /// code and the NoCreate, UpdateCurrent and CancelCurrent flags. Android instead reuses a
        /// matching PendingIntent, and with NoCreate it returns null when none exists.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags);
        public void Send()
        {
            if (Used && Flags.HasFlag(PendingIntentFlags.OneShot)) throw new CanceledException();
            Used = true;
            AndroidDevice.Require().StartActivity(new Intent(Intent), null, null);
        }
        public class CanceledException : Java.Lang.Throwable { public CanceledException() : base("PendingIntent was canceled") { } }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    [Flags] public enum NotificationDefaults { All = -1, Sound = 1, Vibrate = 2, Lights = 4 }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public int Defaults { get; internal set; }
        public Android.Net.Uri Sound { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Android.Graphics.Bitmap LargeIcon { get; internal set; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public bool Vibrates { get; private set; }
        public void EnableVibration(bool vibration) => Vibrates = vibration;
    }

    // The status bar: notifications are printed and kept until opened or cancelled.
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        internal readonly List<KeyValuePair<int, Notification>> Posted = new List<KeyValuePair<int, Notification>>();
        /// <summary>
        /// A repeated id replaces the whole channel in this stub. Android keeps the existing
        /// channel, updates only some fields such as its name and description, and ignores changes
        /// like vibration.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { lock (this) _channels[channel.Id] = channel; }
        public void Notify(int id, Notification notification)
        {
            lock (this) { Posted.RemoveAll(p => p.Key == id); Posted.Add(new KeyValuePair<int, Notification>(id, notification)); }
            AndroidDevice.Print($"[notification] {notification.Title}: {notification.Text}");
        }
        public void Cancel(int id) { lock (this) Posted.RemoveAll(p => p.Key == id); }
        public void CancelAll() { lock (this) Posted.Clear(); }
    }

    public class Dialog : Java.Lang.Object
    {
        public bool IsShowing { get; private set; }
        public virtual void Show() { IsShowing = true; AndroidDevice.Require().ShowDialog(this); }
        public virtual void Dismiss() { IsShowing = false; AndroidDevice.Current?.HideDialog(this); }
        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
        public string Title { get; private set; }
        public string Message { get; private set; }
        protected AlertDialog(Context context) { }
        public void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);
        /// <summary>
        /// whichButton is ignored in this stub, and buttons are keyed by their text. Two SetButton
        /// calls for the same slot with different texts therefore add two buttons, where Android
        /// would replace the first.
        /// </summary>
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.RemoveAll(b => b.Key == text);
            Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
        }
        internal void Click(int index)
        {
            var b = Buttons[index];
            // Which comes from the order in which buttons were added, not from the slot: the first
            // gives -1 and the second gives -2. If the negative button was added first, its
            // handler sees -1, unlike Android, which passes the slot's own constant.
            b.Value?.Invoke(this, new DialogClickEventArgs(-1 - index));
            if (IsShowing) Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _d;
            public Builder(Context context) { _d = new AlertDialog(context); }
            public Builder SetTitle(string title) { _d.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _d.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _d.SetButton(-1, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _d.SetButton(-2, text, handler); return this; }
            public AlertDialog Create() => _d;
            public AlertDialog Show() { _d.Show(); return _d; }
        }
    }
}
