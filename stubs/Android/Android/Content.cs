// Stand-in of Mono.Android's Android.OS, Android.Net, Android.Util, Android.Content(.PM/.Res) members the head calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Android.Emulator;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.Values) Values[kv.Key] = kv.Value; }
        public void PutString(string key, string value) => Values[key] = value;
        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
        public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
        public void PutInt(string key, int value) => Values[key] = value;
        public int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool ContainsKey(string key) => Values.ContainsKey(key);
        public ICollection<string> KeySet() => Values.Keys.ToList();
        public bool IsEmpty => Values.Count == 0;
        public override string ToString() => "{" + string.Join(", ", Values.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }

    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public static class Build
    {
        public static string Manufacturer => "StandIn";
        public static string Model => "net10 device";
        public static class VERSION
        {
            /// <summary>
            /// SdkInt is fixed at Q and Release at "10" in this stub, while Android reports the
            /// running device's values.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
            public static string Release => "10";
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public abstract string Scheme { get; }
        public abstract string Host { get; }
        private sealed class StringUri : Uri
        {
            private readonly string _s;
            public StringUri(string s) { _s = s ?? throw new ArgumentNullException(nameof(s)); }
            public override string Scheme { get { int i = _s.IndexOf(':'); return i > 0 ? _s.Substring(0, i) : null; } }
            public override string Host => System.Uri.TryCreate(_s, UriKind.Absolute, out var u) ? u.Host : null;
            public override string ToString() => _s;
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        /// <summary>
        /// Every call returns 0 in this stub, unlike Android's Log, which returns the number of
        /// bytes written.
        /// </summary>
        private static int Write(string level, string tag, string msg) { AndroidDevice.Logcat($"{level}/{tag}: {msg}"); return 0; }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;
        public float ScaledDensity { get; set; } = 3f;
        public int DensityDpi { get; set; } = 480;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Xdpi { get; set; } = 480f;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value,
        };
    }

    [Flags] public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, Crlf = 4, UrlSafe = 8 }

    public static class Base64
    {
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            var s = Convert.ToBase64String(input);
            if (flags.HasFlag(Base64Flags.UrlSafe)) s = s.Replace('+', '-').Replace('/', '_');
            if (flags.HasFlag(Base64Flags.NoPadding)) s = s.TrimEnd('=');
            if (flags.HasFlag(Base64Flags.NoWrap)) return s;
            var nl = flags.HasFlag(Base64Flags.Crlf) ? "\r\n" : "\n";
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i += 76) sb.Append(s, i, Math.Min(76, s.Length - i)).Append(nl);
            return sb.ToString();
        }

        public static byte[] Decode(string str, Base64Flags flags)
        {
            // This stub ignores the flags, accepts both the standard and the URL-safe alphabet,
            // and pads short input; for example, 6 characters get 2 '=' added. Android accepts '-'
            // and '_' only with UrlSafe, and bad input here throws FormatException rather than
            // IllegalArgumentException.
            var s = new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray()).Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Content.PM
{
    [Flags] public enum ConfigChanges { Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096, LayoutDirection = 8192, FontScale = 1073741824 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5 }
    [Flags] public enum PackageInfoFlags { Activities = 1, Receivers = 2, Services = 4, Providers = 8, Instrumentation = 16, Signatures = 64, MetaData = 128 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
    }

    // Answers for the head's own package with the version in its AndroidManifest.xml (see Manifest).
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Manifest.Current;
            // This stub knows only the app's own package. Android answers for any installed
            // package and throws NameNotFoundException only for packages that are not installed.
            if (packageName != m.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = m.Package, VersionName = m.VersionName, VersionCode = m.VersionCode };
        }
        public class NameNotFoundException : Java.Lang.Throwable { public NameNotFoundException(string name) : base(name) { } }
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768, MultiProcess = 4 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string LayoutInflaterService = "layout_inflater";

        private static readonly Res.Resources SharedResources = new Res.Resources();
        private static readonly PM.PackageManager SharedPackageManager = new PM.PackageManager();

        public virtual PM.PackageManager PackageManager => SharedPackageManager;
        public virtual string PackageName => Manifest.Current.Package;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Res.Resources Resources => SharedResources;

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        /// <summary>
        /// Only the notification and layout inflater services exist in this stub, and any other
        /// name gives null, whereas Android returns the matching system service.
        /// </summary>
        public virtual object GetSystemService(string name) => name switch
        {
            NotificationService => AndroidDevice.Require().Notifications,
            LayoutInflaterService => Android.Views.LayoutInflater.FromContext(this),
            _ => null,
        };

        public virtual void StartActivity(Intent intent) => AndroidDevice.Require().StartActivity(intent, this as Android.App.Activity, null);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private Android.OS.Bundle _extras;
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(Intent other) { Action = other.Action; Data = other.Data; ComponentType = other.ComponentType; if (other._extras != null) _extras = new Android.OS.Bundle(other._extras); StandInResult = other.StandInResult; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Type ComponentType { get; set; }
        public Android.OS.Bundle Extras => _extras == null || _extras.IsEmpty ? null : new Android.OS.Bundle(_extras);
        // Set by SDK stand-ins whose "activity" is a system screen (sign-in): the device answers
        // StartActivityForResult with the intent this returns.
        public Func<Intent> StandInResult { get; set; }

        public Intent PutExtra(string name, string value) { (_extras ??= new Android.OS.Bundle()).PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { (_extras ??= new Android.OS.Bundle()).PutInt(name, value); return this; }
        public Intent PutExtras(Android.OS.Bundle extras) { if (extras != null) foreach (var kv in extras.Values) (_extras ??= new Android.OS.Bundle()).Values[kv.Key] = kv.Value; return this; }
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras?.GetInt(name, defaultValue) ?? defaultValue;
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={ComponentType?.Name} extras={_extras} }}";
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        bool Contains(string key);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        IDictionary<string, object> All { get; }
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    // A preferences file: JSON kept in <device data dir>/shared_prefs/<name>.json.
    internal sealed class SharedPreferences : ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();
        private readonly string _path;
        private JsonObject _data;
        private SharedPreferences(string path)
        {
            _path = path;
            _data = File.Exists(path) ? (JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject()) : new JsonObject();
        }

        internal static SharedPreferences Open(string name)
        {
            var path = Path.Combine(AndroidDevice.DataDirectory, "shared_prefs", name + ".json");
            lock (Open_)
            {
                if (!Open_.TryGetValue(path, out var p)) Open_[path] = p = new SharedPreferences(path);
                return p;
            }
        }

        internal static void Forget() { lock (Open_) Open_.Clear(); }

        public bool Contains(string key) { lock (this) return _data.ContainsKey(key); }
        private JsonNode Get(string key) { lock (this) return _data.TryGetPropertyValue(key, out var n) ? n : null; }
        /// <summary>
        /// In this stub, a stored value of another type gives the default, whereas Android's typed
        /// getters throw ClassCastException.
        /// </summary>
        public string GetString(string key, string defValue) => Get(key) is JsonValue v && v.TryGetValue<string>(out var s) ? s : defValue;
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key) is JsonArray a ? a.Select(x => (string)x).ToList() : defValues;
        public bool GetBoolean(string key, bool defValue) => Get(key) is JsonValue v && v.TryGetValue<bool>(out var b) ? b : defValue;
        public int GetInt(string key, int defValue) => Get(key) is JsonValue v && v.TryGetValue<int>(out var i) ? i : defValue;
        public long GetLong(string key, long defValue) => Get(key) is JsonValue v && v.TryGetValue<long>(out var l) ? l : defValue;
        /// <summary>
        /// In this stub, values come back as JSON text rather than as the typed strings, booleans,
        /// numbers and sets that Android returns.
        /// </summary>
        public IDictionary<string, object> All { get { lock (this) return _data.ToDictionary(kv => kv.Key, kv => (object)kv.Value?.ToJsonString()); } }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _p;
            private readonly List<Action<JsonObject>> _ops = new List<Action<JsonObject>>();
            public Editor(SharedPreferences p) { _p = p; }
            private ISharedPreferencesEditor Op(Action<JsonObject> op) { _ops.Add(op); return this; }
            private ISharedPreferencesEditor Put(string key, JsonNode value) => Op(d => { if (value == null) d.Remove(key); else d[key] = value; });
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value == null ? null : JsonValue.Create(value));
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new JsonArray(values.Distinct().Select(v => (JsonNode)JsonValue.Create(v)).ToArray()));
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, JsonValue.Create(value));
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, JsonValue.Create(value));
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, JsonValue.Create(value));
            public ISharedPreferencesEditor Remove(string key) => Op(d => d.Remove(key));
            public ISharedPreferencesEditor Clear() => Op(d => d.Clear());
            /// <summary>
            /// In this stub, Apply writes the file synchronously, while Android updates memory at
            /// once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
            /// <summary>
            /// In this stub, edits run in call order, so a Clear after a Put also removes that Put;
            /// Android runs Clear first wherever it was called. A failed write throws here instead
            /// of returning false.
            /// </summary>
            public bool Commit()
            {
                lock (_p)
                {
                    foreach (var op in _ops) op(_p._data);
                    _ops.Clear();
                    Directory.CreateDirectory(Path.GetDirectoryName(_p._path));
                    File.WriteAllText(_p._path, _p._data.ToJsonString());
                }
                return true;
            }
        }
    }
}
