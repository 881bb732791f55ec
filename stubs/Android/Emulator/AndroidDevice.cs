// Stand-in of the Android phone and OS that run the head: the main-thread loop, the activity stack,
// the notification shade, dialogs, and a text screen with numbered controls that reads typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;

namespace Android.Emulator
{
    public sealed partial class AndroidDevice
    {
        private static AndroidDevice _current;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private readonly TextWriter _writer;
        private readonly StringBuilder _output = new StringBuilder();
        private readonly StringBuilder _logcat = new StringBuilder();
        private readonly List<Activity> _stack = new List<Activity>();
        private readonly List<Dialog> _dialogs = new List<Dialog>();
        private readonly List<object> _alerts = new List<object>();
        private readonly List<string> _opened = new List<string>();
        private readonly string _dataDir;
        private volatile string _screen = "";
        private volatile bool _stopping;

        public static AndroidDevice Current => _current;
        internal static AndroidDevice Require() => _current ?? throw new InvalidOperationException("No AndroidDevice is running (start one with AndroidDevice.Start).");

        // Where the app's private data lives (shared_prefs, files, device id): the folder given to
        // Start, else <temp>/android-device/<head assembly name>.
        public static string DataDirectory => _current?._dataDir ?? Path.Combine(Path.GetTempPath(), "android-device", HeadResources.HeadAssembly?.GetName().Name ?? "app");

        internal NotificationManager Notifications { get; } = new NotificationManager();
        public Assembly HeadAssembly { get; }
        public bool IsMainThread => Thread.CurrentThread == _thread;
        public bool Exited { get; private set; }
        public string Screen => _screen;
        public string Output { get { lock (_output) return _output.ToString(); } }
        public string LogcatText { get { lock (_logcat) return _logcat.ToString(); } }
        public IReadOnlyList<string> OpenedUris { get { lock (_opened) return _opened.ToList(); } }
        public Activity TopActivity { get { lock (_stack) return _stack.LastOrDefault(); } }
        public IReadOnlyList<Activity> Activities { get { lock (_stack) return _stack.ToList(); } }

        private AndroidDevice(Assembly head, TextWriter output, string dataDir)
        {
            HeadAssembly = head;
            _writer = output;
            _dataDir = dataDir;
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        }

        // Starts the head as Android does: an intent with data goes to the activity whose IntentFilter
        // has that DataScheme (else to the main launcher, carrying the data); no data starts the
        // [Activity(MainLauncher = true)] activity. Output goes to `output` (and is kept in Output).
        public static AndroidDevice Start(Assembly headAssembly, string intentData = null, TextWriter output = null, string dataDirectory = null)
        {
            _current?.Stop();
            HeadResources.HeadAssembly = headAssembly ?? throw new ArgumentNullException(nameof(headAssembly));
            Android.App.Application.Reset();
            SharedPreferences.Forget();
            var dev = new AndroidDevice(headAssembly, output, dataDirectory ?? Path.Combine(Path.GetTempPath(), "android-device", headAssembly.GetName().Name));
            Directory.CreateDirectory(dev._dataDir);
            _current = dev;
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(dev, Page.AlertSignalName, (p, a) => dev.AddAlert(a));
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(dev, Page.ActionSheetSignalName, (p, a) => dev.AddAlert(a));
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.PromptArguments>(dev, Page.PromptSignalName, (p, a) => dev.AddAlert(a));
            dev._thread.Start();
            dev.WriteLine($"[device] start {headAssembly.GetName().Name} {Manifest.Current.Package} {Manifest.Current.VersionName} ({Manifest.Current.VersionCode}){(intentData == null ? "" : " data " + intentData)}");
            Intent intent;
            // The activity is chosen by the data's scheme alone, compared ignoring case, with no
            // check of action or category, while Android matches an intent filter's scheme
            // case-sensitively and also tests its action and categories.
            if (intentData != null && dev.ResolveByData(intentData) is Type t) intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(intentData)) { ComponentType = t };
            else
            {
                var launcher = HeadResources.SafeTypes(headAssembly).FirstOrDefault(x => x.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                               ?? throw new InvalidOperationException("The head has no [Activity(MainLauncher = true)] activity.");
                intent = new Intent(Intent.ActionMain) { ComponentType = launcher, Data = intentData == null ? null : Android.Net.Uri.Parse(intentData) };
            }
            dev.StartActivity(intent, null, null);
            return dev;
        }

        public void Stop()
        {
            if (_stopping) return;
            _stopping = true;
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.PromptArguments>(this, Page.PromptSignalName);
            _queue.CompleteAdding();
            if (!IsMainThread) _thread.Join(TimeSpan.FromSeconds(5));
            if (_current == this) _current = null;
        }

        // ---- output ----
        internal static void Print(string line) { var d = _current; if (d != null) d.WriteLine(line); else Console.WriteLine(line); }
        internal static void Logcat(string line)
        {
            var d = _current;
            if (d != null) lock (d._logcat) d._logcat.AppendLine(line);
            if (Environment.GetEnvironmentVariable("ANDROID_LOGCAT") == "1") Console.Error.WriteLine(line);
        }
        private void WriteLine(string text)
        {
            lock (_output)
            {
                _output.AppendLine(text);
                if (_writer != null) { _writer.WriteLine(text); _writer.Flush(); }
            }
        }

        // ---- main loop ----
        public void Post(Action action)
        {
            try { if (!_queue.IsAddingCompleted) _queue.Add(action); } catch (InvalidOperationException) { }
        }
        internal void RunOnUiThread(Action action) { if (IsMainThread) action(); else Post(action); }

        // Runs a function on the main loop and waits for its result.
        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            T result = default; Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            if (!done.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("The main loop did not answer in 30 s (busy or stopped).");
            if (error != null) throw new InvalidOperationException(error.Message, error);
            return result;
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext(this));
            while (!_queue.IsCompleted)
            {
                if (_queue.TryTake(out var action, 50))
                {
                    // An exception from a posted action is printed as a crash and the loop goes on
                    // with the next action, while on Android an uncaught exception on the main
                    // thread ends the app's process.
                    try { action(); } catch (Exception e) { Crash(e); }
                    if (_queue.Count > 0) continue;
                }
                try { AfterTurn(); } catch (Exception e) { Crash(e); }
            }
        }

        private void Crash(Exception e)
        {
            while ((e is TargetInvocationException || e is TypeInitializationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            var frames = (e.StackTrace ?? "").Split('\n').Take(6).Select(l => "    " + l.Trim());
            Print($"[crash] {e.GetType().FullName}: {e.Message}\n{string.Join("\n", frames)}");
            Logcat("E/AndroidRuntime: " + e);
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly AndroidDevice _d;
            public LoopContext(AndroidDevice d) { _d = d; }
            public override void Post(SendOrPostCallback cb, object state) => _d.Post(() => cb(state));
            public override void Send(SendOrPostCallback cb, object state) => _d.Invoke(() => { cb(state); return 0; });
            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- activities ----
        private Type ResolveByData(string data)
        {
            var scheme = Android.Net.Uri.Parse(data).Scheme;
            return HeadResources.SafeTypes(HeadAssembly).FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) &&
                t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.DataScheme != null && string.Equals(f.DataScheme, scheme, StringComparison.OrdinalIgnoreCase)));
        }

        internal void StartActivity(Intent intent, Activity caller, int? requestCode)
        {
            if (intent.StandInResult != null)
            {
                Post(() => { var data = intent.StandInResult(); caller?.PerformActivityResult(requestCode ?? -1, Result.Ok, data); });
                return;
            }
            var type = intent.ComponentType ?? (intent.Data != null ? ResolveByData(intent.Data.ToString()) : null);
            // An intent that resolves to no activity is only printed here, while Android's
            // startActivity throws ActivityNotFoundException.
            if (type == null) { Print($"[device] no activity found for {intent}"); return; }
            Post(() => Launch(type, new Intent(intent) { ComponentType = type }));
        }

        private void Launch(Type type, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(type, nonPublic: true);
            activity.Intent = intent;
            var previous = TopActivity;
            lock (_stack) _stack.Add(activity);
            Logcat($"I/ActivityManager: START {intent}");
            // On a cold start Android puts the activity's window (from its theme) on screen before OnCreate runs.
            if (previous == null) ShowStartingWindow();
            // This method calls no pause on the previous activity and stops it only after the new
            // one has been created and started, while Android pauses the previous activity before
            // the new one's onCreate.
            activity.PerformCreate(null);
            if (activity.IsFinishing) return;
            activity.PerformStart();
            if (previous != null && !previous.IsFinishing)
            {
                previous.PerformStop();
                if (previous.NoHistory) { lock (_stack) _stack.Remove(previous); previous.IsFinishing = true; previous.PerformDestroy(); }
            }
        }

        internal void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            Post(() =>
            {
                bool wasTop;
                lock (_stack) { wasTop = _stack.LastOrDefault() == activity; if (!_stack.Remove(activity)) return; }
                // The finished activity is stopped and destroyed before the one beneath it is
                // started, while Android starts the one beneath before stopping and destroying the
                // finished one.
                if (wasTop && activity.Started) activity.PerformStop();
                activity.PerformDestroy();
                var top = TopActivity;
                if (wasTop && top != null) top.PerformStart();
                if (top == null) { Exited = true; Print("[device] app closed"); }
            });
        }

        internal void Quit() { foreach (var a in Activities.AsEnumerable().Reverse()) a.Finish(); }

        internal void ShowDialog(Dialog d) { lock (_dialogs) if (!_dialogs.Contains(d)) _dialogs.Add(d); }
        internal void HideDialog(Dialog d) { lock (_dialogs) _dialogs.Remove(d); }
        private void AddAlert(object args) { lock (_alerts) _alerts.Add(args); }

        internal void OpenUri(Uri uri)
        {
            lock (_opened) _opened.Add(uri.ToString());
            Print($"[open] {uri}");
            // Besides recording and printing the URI, only a URI whose scheme one of the head's
            // activities claims leads anywhere, and no browser or other app is opened.
            var type = ResolveByData(uri.ToString());
            if (type != null) StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())) { ComponentType = type }, null, null);
        }
    }
}
