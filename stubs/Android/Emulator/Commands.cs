// Stand-in of the phone's input: typed commands (tap N, type N TEXT, set N VALUE, back, push TEXT,
// open notification, link URI, screen, quit) and the in-process API tests use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Emulator
{
    public sealed partial class AndroidDevice
    {
        public const string Help = "commands: tap N | type N TEXT | set N VALUE | back | push TEXT | open notification | link URI | video end | screen | quit";

        // Runs one typed command on the main loop. Returns "" when done, else what went wrong (also printed).
        public string Send(string command)
        {
            command = (command ?? "").Trim();
            if (command.Length == 0) return "";
            if (command == "quit") { Print("[device] quit"); Stop(); return ""; }
            string result;
            try { result = Invoke(() => Execute(command)); }
            catch (Exception e) { result = (e.InnerException ?? e).Message; }
            if (result.Length > 0) Print("[device] " + result);
            return result;
        }

        private string Execute(string command)
        {
            var parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts[0].ToLowerInvariant();
            Control C(int index) => int.TryParse(parts.ElementAtOrDefault(index) ?? "", out var n) && n >= 1 && n <= _controls.Count ? _controls[n - 1] : throw new ArgumentException($"no control [{parts.ElementAtOrDefault(index)}] on the screen");
            string Rest(int from) => string.Join(" ", command.Split(new[] { ' ' }, from + 1, StringSplitOptions.RemoveEmptyEntries).Skip(from));
            switch (verb)
            {
                case "tap": { var c = C(1); (c.Tap ?? throw new ArgumentException($"[{parts[1]}] cannot be tapped{(c.Type != null || c.Set != null ? " (use type/set)" : "")}"))(); break; }
                case "type": { var c = C(1); (c.Type ?? throw new ArgumentException($"[{parts[1]}] takes no text"))(parts.Length > 2 ? parts[2] : ""); break; }
                case "set": { var c = C(1); (c.Set ?? throw new ArgumentException($"[{parts[1]}] takes no value"))(parts.Length > 2 ? parts[2] : ""); break; }
                case "back": DoBack(); break;
                case "push": DoPush(Rest(1)); break;
                case "open" when Rest(1).StartsWith("notification"):
                    List<KeyValuePair<int, Notification>> posted;
                    lock (Notifications) posted = Notifications.Posted.ToList();
                    if (posted.Count == 0) return "no notification";
                    OpenNotification(posted.Last().Key); break;
                case "link": StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(Rest(1))), null, null); break;
                case "video" when Rest(1) == "end":
                    foreach (var v in Descendants(TopActivity?.ContentView).OfType<Android.Widget.VideoView>()) v.Complete(); break;
                case "screen": AfterTurn(); WriteLine(_screen); _printed = _screen; break;
                case "help": WriteLine(Help); break;
                default: return "unknown command: " + command + " (" + Help + ")";
            }
            return "";
        }

        private static IEnumerable<Android.Views.View> Descendants(Android.Views.View v)
        {
            if (v == null) yield break;
            yield return v;
            if (v is Android.Views.ViewGroup g) foreach (var c in g.Children.ToList()) foreach (var d in Descendants(c)) yield return d;
        }

        private void DoBack()
        {
            var dialog = Dialogs().LastOrDefault();
            if (dialog != null) { dialog.Dismiss(); return; }
            object alert;
            lock (_alerts) { _alerts.RemoveAll(Answered); alert = _alerts.LastOrDefault(); }
            if (alert != null)
            {
                Answer(alert, () =>
                {
                    switch (alert)
                    {
                        case Xamarin.Forms.Internals.AlertArguments a: a.SetResult(false); break;
                        case Xamarin.Forms.Internals.ActionSheetArguments s: s.SetResult(s.Cancel); break;
                        case Xamarin.Forms.Internals.PromptArguments p: p.SetResult(null); break;
                    }
                });
                return;
            }
            var top = TopActivity ?? throw new InvalidOperationException("no activity");
            var app = AppOf(top);
            var modal = app?.MainPage?.Navigation.ModalStack;
            if (modal != null && modal.Count > 0)
            {
                var page = modal[modal.Count - 1];
                if (!page.SendBackButtonPressed()) _ = app.MainPage.Navigation.PopModalAsync();
                return;
            }
            top.OnBackPressed();
        }

        // An FCM message {"message": text} for the head's [Service] FirebaseMessagingService, delivered
        // off the main thread as FCM does.
        private void DoPush(string text)
        {
            var type = HeadResources.SafeTypes(HeadAssembly).FirstOrDefault(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null)
                       ?? throw new InvalidOperationException("the head has no [Service] FirebaseMessagingService");
            Print($"[fcm] message to {type.Name}: {text}");
            // An exception thrown by the service is printed as a crash and the app keeps running,
            // while on Android an uncaught exception on any thread ends the process.
            Task.Run(() =>
            {
                try
                {
                    var service = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
                    service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string> { ["message"] = text }, "fcm"));
                }
                catch (Exception e) { Crash(e); }
            });
        }

        // ---- test API ----

        // Waits until the screen satisfies the predicate (or the timeout passes); returns the latest screen.
        public string WaitFor(Func<string, bool> screenPredicate, TimeSpan timeout)
        {
            if (IsMainThread) throw new InvalidOperationException("WaitFor cannot run on the main loop");
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                var s = _screen;
                if (screenPredicate(s) || DateTime.UtcNow > end || Exited || _stopping) return s;
                Thread.Sleep(20);
            }
        }

        public string WaitFor(string text, TimeSpan? timeout = null) => WaitFor(s => s.Contains(text), timeout ?? TimeSpan.FromSeconds(10));

        // The number of the first control whose line contains the text (ordinal, then ignoring case), or 0.
        public int FindControl(string text) => Invoke(() =>
        {
            int i = _controls.FindIndex(c => c.Line.Contains(text, StringComparison.Ordinal));
            if (i < 0) i = _controls.FindIndex(c => c.Line.Contains(text, StringComparison.OrdinalIgnoreCase));
            return i + 1;
        });

        private int WaitForControl(string text, TimeSpan? timeout)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
            while (true)
            {
                int n = FindControl(text);
                if (n > 0) return n;
                if (DateTime.UtcNow > end || Exited) throw new TimeoutException($"no control with \"{text}\" on the screen:\n{_screen}");
                Thread.Sleep(20);
            }
        }

        private void Run(string command)
        {
            var r = Send(command);
            if (r.Length > 0) throw new InvalidOperationException(r + "\n" + _screen);
        }

        // Taps the first control whose line contains the text (waits for it to appear).
        public void Tap(string text, TimeSpan? timeout = null) => Run($"tap {WaitForControl(text, timeout)}");
        public void Type(string controlText, string value, TimeSpan? timeout = null) => Run($"type {WaitForControl(controlText, timeout)} {value}");
        public void Set(string controlText, string value, TimeSpan? timeout = null) => Run($"set {WaitForControl(controlText, timeout)} {value}");
        public void Back() => Run("back");
        public void Push(string message) => Run("push " + message);
    }
}
