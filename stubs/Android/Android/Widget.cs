// Stand-in of Mono.Android's Android.Widget, Android.Database, Android.Media and Android.Webkit members
// the head calls. Video and audio print what they play ([video] play URL, [audio] play URL).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Emulator;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Database
{
    public class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        internal override string Describe() => string.IsNullOrEmpty(Text) ? null : Text;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Drawable Drawable { get; private set; }
        /// <summary>
        /// Any resource id becomes a BitmapDrawable and DecodeResource never fails, so an id with
        /// no drawable still gives an image, where Android leaves the view without one.
        /// </summary>
        public void SetImageResource(int resId) => Drawable = new BitmapDrawable(Android.Graphics.BitmapFactory.DecodeResource(Context?.Resources, resId));
        public void SetImageBitmap(Android.Graphics.Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        internal override string Describe() => Drawable is BitmapDrawable b && b.Bitmap != null ? $"(image {b.Bitmap.Source})" : null;
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public Drawable ProgressDrawable { get; set; } = new ColorDrawable(Android.Graphics.Color.Gray);
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public Drawable Thumb { get; set; } = new ColorDrawable(Android.Graphics.Color.White);
    }

    public class MediaController : FrameLayout
    {
        public MediaController(Context context) : base(context) { }
        public View Anchor { get; private set; }
        public void SetAnchorView(View view) => Anchor = view;
    }

    public class VideoView : View
    {
        private Android.Net.Uri _uri;
        public VideoView(Context context) : base(context) { }
        public event EventHandler Prepared;
        public event EventHandler Completion;
        public MediaController MediaController { get; private set; }
        public bool IsPlaying { get; private set; }
        public void SetMediaController(MediaController controller) => MediaController = controller;
        public void SetVideoURI(Android.Net.Uri uri)
        {
            _uri = uri;
            // Prepared always follows on a later posted turn, with no loading and no error path,
            // and is skipped if another URI was set in the meantime. Android can report an error
            // instead for a source it cannot open.
            AndroidDevice.Require().Post(() => { if (_uri == uri) Prepared?.Invoke(this, EventArgs.Empty); });
        }
        public void Start() { IsPlaying = true; AndroidDevice.Print($"[video] play {_uri}"); }
        public void Pause() { IsPlaying = false; AndroidDevice.Print($"[video] pause {_uri}"); }
        public void StopPlayback() { IsPlaying = false; AndroidDevice.Print($"[video] stop {_uri}"); }
        // The device's "finish video" (there is no real stream, so playback ends when asked).
        internal void Complete() { IsPlaying = false; Completion?.Invoke(this, EventArgs.Empty); }
        internal override string Describe() => _uri == null ? "(video)" : $"(video {(IsPlaying ? "playing" : "paused")}) {_uri}";
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int GetItemViewType(int position);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(Android.Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Android.Database.DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly List<Android.Database.DataSetObserver> _observers = new List<Android.Database.DataSetObserver>();
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public virtual void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Add(observer);
        public virtual void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Remove(observer);
        public void NotifyDataSetChanged() { foreach (var o in _observers.ToArray()) o.OnChanged(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? new Java.Lang.ObjectWrapper(this[position]);
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
    }

    // A list that makes a child view for every adapter position (everything counts as visible).
    public abstract class AbsListView : AdapterView
    {
        private IListAdapter _adapter;
        private readonly Observer _observer;
        protected AbsListView(Context context) : base(context) { _observer = new Observer(this); }

        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public bool FastScrollEnabled { get; set; }
        public float Friction { get; private set; } = ViewConfiguration.ScrollFriction;
        public int ScrollOffset { get; private set; }
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => ChildCount - 1;

        public virtual IListAdapter Adapter
        {
            get => _adapter;
            set { _adapter?.UnregisterDataSetObserver(_observer); _adapter = value; _adapter?.RegisterDataSetObserver(_observer); Populate(); }
        }

        public void SetFriction(float friction) => Friction = friction;

        public void SmoothScrollBy(int distance, int duration)
        {
            // The duration is ignored: the whole distance is applied at once on the UI thread. The
            // Fling and Idle state changes come back to back, with a single Scroll between them.
            AndroidDevice.Require().RunOnUiThread(() =>
            {
                ScrollOffset += distance;
                ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Fling));
                Scroll?.Invoke(this, new ScrollEventArgs(this, FirstVisiblePosition, ChildCount, _adapter?.Count ?? 0));
                ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
            });
        }

        private void Populate()
        {
            RemoveAllViews();
            if (_adapter == null) return;
            // Every position gets a fresh view because convertView is always null, so no views are
            // recycled as an Android list would recycle them.
            for (int i = 0; i < _adapter.Count; i++) { var v = _adapter.GetView(i, null, this); if (v != null) AddView(v); }
        }

        private sealed class Observer : Android.Database.DataSetObserver
        {
            private readonly AbsListView _list;
            public Observer(AbsListView list) { _list = list; }
            public override void OnChanged() => _list.Populate();
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount) { View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount; }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public Drawable Divider { get; set; }
        public int SelectedPosition { get; private set; } = -1;
        public void SetSelectionFromTop(int position, int y) => SelectedPosition = position;
    }
}

namespace Android.Media
{
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public static class RingtoneManager
    {
        /// <summary>
        /// The path is the lowercased enum name, so Notification and Alarm give .../notification
        /// and .../alarm, and All gives a URI too. Android uses notification_sound and alarm_alert,
        /// and returns null for other types.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());
    }

    public class MediaPlayer : Java.Lang.Object
    {
        private string _source;
        private bool _released;
        public event EventHandler Prepared;
        public event EventHandler Completion;
        /// <summary>
        /// This stub never raises Error.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;
        public bool IsPlaying { get; private set; }
        public Stream AudioStreamType { get; private set; }

        public void Reset() { _source = null; IsPlaying = false; }
        public void SetAudioStreamType(Stream streamType) => AudioStreamType = streamType;
        public void SetDataSource(string path)
        {
            if (_released) throw new Java.Lang.IllegalStateException("MediaPlayer released");
            if (string.IsNullOrEmpty(path)) throw new Java.Lang.IllegalArgumentException("empty data source");
            _source = path;
        }
        public Task SetDataSourceAsync(string path) { SetDataSource(path); return Task.CompletedTask; }
        public void PrepareAsync()
        {
            if (_source == null || _released) throw new Java.Lang.IllegalStateException("no data source");
            AndroidDevice.Require().Post(() => { if (!_released) Prepared?.Invoke(this, EventArgs.Empty); });
        }
        /// <summary>
        /// Only release is checked here, so Start works without PrepareAsync and after Stop;
        /// Android's state machine requires a prepared player and reports an error otherwise.
        /// </summary>
        public void Start() { Check(); IsPlaying = true; AndroidDevice.Print($"[audio] play {_source}"); }
        public void Pause() { Check(); IsPlaying = false; AndroidDevice.Print($"[audio] pause {_source}"); }
        public void Stop() { Check(); if (IsPlaying) AndroidDevice.Print($"[audio] stop {_source}"); IsPlaying = false; }
        public void Release() { IsPlaying = false; _released = true; }
        private void Check() { if (_released) throw new Java.Lang.IllegalStateException("MediaPlayer released"); }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(MediaError what) { What = what; }
            public MediaError What { get; }
            public bool Handled { get; set; }
        }
    }

    public enum MediaError { Unknown = 1, ServerDied = 100 }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public void LoadUrl(string url) => Url = url;
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Url = baseUrl ?? "data:" + mimeType;
        internal override string Describe() => Url == null ? null : "(web) " + Url;
    }
}
