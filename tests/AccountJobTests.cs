/*
 * Drives the app in its own device process, one AppSession per test, and judges it by two things:
 * the screens and lines the device prints, and the request log of the shared test backend. The
 * constructor empties that log, and the sign-in test empties it again right before each action.
 * This matters because WaitForLogEntry returns the earliest matching entry, so only that action's
 * requests can match. LogEntries turns each JSON log line into a LogEntry, whose Tags come from an
 * installation body's tags array. The analytics test changes the gallery data the backend serves
 * and puts it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SELDENOR.Mobile.Tests
{
    /// <summary>
    /// Jobs 6–9 and 16: sign-in, settings, push settings, push message and analytics, each through
    /// the app started on the device against the backend stand-in.
    /// </summary>
    [Collection("App")]
    public class AccountJobTests
    {
        private readonly BackendFixture _backend;

        /// <summary>
        /// xUnit creates a new instance for every test, so this DELETE to the operator log runs
        /// before each test and leaves only that test's requests in the log.
        /// </summary>
        public AccountJobTests(BackendFixture backend)
        {
            _backend = backend;
            _backend.Operator("log", method: HttpMethod.Delete);
        }

        [Fact]
        public void SignInIsRefusedWithoutTermsThenEachProviderSignsInAndOut()
        {
            // QA mode: its toolbar item opens the sign-in page, where a signed-in user can log out.
            using var app = new AppSession(_backend, "tv2vote://QA");
            app.WaitFor("Kvízest");
            app.Tap("kilép");
            app.WaitFor("Elmúltam 18 éves");
            // With switch 2 off, a provider tap ends in the alert checked below instead of a
            // sign-in request.
            app.Send("set 2 off");
            app.Tap("Facebook");
            Assert.Contains("A regisztrációhoz el kell fogadnia a felhasználási feltételeket!", app.WaitFor("--- alert"));
            // The first back closes the alert. After switch 2 is on again, the second back leaves
            // the sign-in page for the signed-out gallery that the loop waits for.
            app.Send("back");
            app.Send("set 2 on");
            app.Send("back");

            // Each tuple holds the button title, the provider name the app shows, the HTTP method
            // of the login call and the start of its path. The provider name also appears
            // lower-cased in the user tag, for example userid:sid:microsoftaccount- for the
            // Microsoft button.
            foreach (var (title, provider, method, login) in new[]
            {
                ("Facebook", "Facebook", "POST", "/.auth/login/facebook"),
                ("Google", "Google", "POST", "/.auth/login/google"),
                ("Twitter", "Twitter", "GET", "/.auth/login/twitter?device="),
                ("Microsoft", "MicrosoftAccount", "GET", "/.auth/login/microsoftaccount?device="),
            })
            {
                app.WaitFor(s => s.StartsWith("=== GalleryPage") && s.Contains("BELÉPÉS"), "signed-out gallery");
                app.Tap("kilép");
                app.WaitFor("Elmúltam 18 éves");
                app.Send("set 1 on");
                // Cleared right before the tap, so the login, registration and installation
                // entries found next belong to this provider.
                _backend.Operator("log", method: HttpMethod.Delete);
                app.Tap(title);
                // Facebook and Google post the token their SDK made on the device; the others sign in on the server.
                var signIn = WaitForLogEntry(e => e.Method == method && e.Host == "vote-backend.example" && e.Path.StartsWith(login));
                // A GET login carries an empty body, because that sign-in happens on the server. A
                // POST login carries an access_token or id_token field of at least 20 non-space
                // characters.
                Assert.Matches(method == "GET" ? @"^$" : @"""(access_token|id_token)"": ""\S{20,}""", signIn.Body);
                WaitForLogEntry(e => e.Method == "POST" && e.Path == "/api/userregistration?isProfilePhotoApproved=True" && e.Body.Contains("\"DevicePlatform\": \"Android\""));
                // After sign-in, the installation PUT must carry a tag made of userid:sid:, the
                // lower-cased provider name and a dash.
                WaitForLogEntry(e => e.Method == "PUT" && e.Tags.Any(t => t.StartsWith("userid:sid:" + provider.ToLowerInvariant() + "-")));
                app.WaitFor(s => s.StartsWith("=== GalleryPage") && s.Contains("Kvízest") && !s.Contains("BELÉPÉS"), "signed-in gallery");

                app.Tap("kilép");
                // With a user signed in, the same toolbar item opens a page naming the provider,
                // where KILÉPÉS signs out.
                app.WaitFor("Bejelentkezve: " + provider);
                // Cleared again so that the PUT found below is the one sent on sign-out, not the
                // earlier one that still carried the userid tag.
                _backend.Operator("log", method: HttpMethod.Delete);
                app.Tap("KILÉPÉS");
                WaitForLogEntry(e => e.Method == "PUT" && e.Tags.Length > 0 && !e.Tags.Any(t => t.StartsWith("userid:")));
                app.WaitFor("Elmúltam 18 éves");
                app.Send("back");
                app.WaitFor(s => s.StartsWith("=== GalleryPage") && s.Contains("BELÉPÉS"), "signed-out gallery");
            }
        }

        [Fact]
        public void SettingsOpenImpressumTermsPushSettingsAndAboutAndShowTheVersion()
        {
            using var app = new AppSession(_backend);
            app.WaitFor("Kvízest");
            app.Tap("beállítások");
            app.WaitFor("Verzió: 1.0.0");

            app.Tap("IMPRESSZUM");
            app.WaitFor(s => s.StartsWith("=== WebViewPage") && s.Contains("(web) https://cdn.example/web/impressum.html"), "impressum");
            app.Send("back");
            app.Tap("ÁSZF");
            app.WaitFor(s => s.StartsWith("=== WebViewPage") && s.Contains("(web) https://cdn.example/web/terms.html"), "terms");
            app.Send("back");
            app.Tap("PUSH ÜZENETEK");
            app.WaitFor(s => s.StartsWith("=== PushSettingsPage") && s.Contains("Push üzenetek fogadása") && s.Contains("Kvízest"), "push settings");
            app.Send("back");
            app.Tap("NÉVJEGY");
            app.WaitFor(s => s.StartsWith("=== AboutPage") && s.Contains("SELDENOR Live 1.0.0"), "about");
        }

        [Fact]
        public void PushSettingsSendTheInstallationWithTheTagsOfTheSwitchesSignedWithTheHubKey()
        {
            using var app = new AppSession(_backend);
            app.WaitFor("Kvízest");
            app.Tap("beállítások");
            app.Tap("PUSH ÜZENETEK");
            app.WaitFor("[5] (switch) on");
            app.Send("set 5 off");   // Kvízest
            app.Send("set 1 off");   // global: deletes the installation
            app.Send("back");
            app.Tap("PUSH ÜZENETEK");
            app.WaitFor("[1] (switch) off");
            app.Send("set 1 on");
            app.Send("back");

            // SequenceEqual is order-sensitive, so the PUT must carry exactly these three tags in
            // this order.
            var put = WaitForLogEntry(e => e.Method == "PUT" && e.Tags.SequenceEqual(new[] { "version:1.0.0", "app:tv2live", "app:show1" }));
            // Every installation PUT since the constructor cleared the log must carry app:tv2live,
            // including those sent while switches were off.
            Assert.DoesNotContain(LogEntries(), e => e.Method == "PUT" && !e.Tags.Contains("app:tv2live"));
            // The DELETE sent when the global switch was off goes to the same installation path
            // and is signed the same way.
            Assert.StartsWith("SharedAccessSignature sr=", WaitForLogEntry(e => e.Method == "DELETE" && e.Path == put.Path).Authorization);

            // The notification hub's SAS: HMAC-SHA256 of the lower-cased encoded address and the expiry.
            var sas = Regex.Match(put.Authorization, @"^SharedAccessSignature sr=([^&]+)&sig=([^&]+)&se=(\d+)&skn=(.+)$");
            Assert.True(sas.Success, put.Authorization);
            var sr = sas.Groups[1].Value;
            // sr is the URL-encoded form of the lower-cased hub address plus the installation path
            // of the PUT.
            Assert.Equal(("https://push-namespace.servicebus.example" + put.Path).ToLowerInvariant(), Uri.UnescapeDataString(sr));
            Assert.Equal("<SAS_KEY_NAME>", sas.Groups[4].Value);
            // The expiry is in Unix seconds. The range of 3000 to 3700 seconds from now accepts a
            // token of about one hour, 3600 seconds, allowing for the time the test took to get
            // here.
            Assert.InRange(long.Parse(sas.Groups[3].Value) - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 3000, 3700);
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("<SAS_KEY>"));
            // The signature is recomputed over sr as sent (still encoded), a newline and the
            // expiry digits. The result is Base64-encoded and compared with the unescaped sig.
            Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(sr + "\n" + sas.Groups[3].Value))), Uri.UnescapeDataString(sas.Groups[2].Value));
        }

        [Fact]
        public void PushMessageShowsNotificationAndDialogAndOpenedOnTheGallery()
        {
            using var app = new AppSession(_backend);
            app.WaitFor("Kvízest");

            // The push command hands the device a message with this text. A notification and an
            // in-app dialog must then both appear on one screen.
            app.Send("push Ma este nyolckor élő adás");
            var screen = app.WaitFor("(notification) SELDENOR Live: Ma este nyolckor élő adás");
            Assert.Contains("--- dialog: SELDENOR Live\nMa este nyolckor élő adás", screen);

            app.Send("open notification");
            app.WaitFor(s => s.StartsWith("=== GalleryPage") && s.Contains("--- alert: SELDENOR Live\nMa este nyolckor élő adás"), "push text on the gallery");
        }

        [Fact]
        public void ScreensAndEventsReachTheAnalyticsAndGemiusPingsReachTheBackend()
        {
            // The advertisement item first, so it is the active gallery item at once.
            var file = Path.Combine(Path.GetDirectoryName(AppSession.Built("stubs/Backend", "Backend.dll"))!, "../../../data/tv2live/gallery.json");
            // Lines starting with // are dropped so the rest parses as JSON. This comment-free
            // text is also what the finally block restores.
            var original = string.Join("\n", File.ReadAllLines(file).Where(l => !l.StartsWith("//")));
            var gallery = JsonDocument.Parse(original).RootElement;
            var items = gallery.GetProperty("GalleryItems").EnumerateArray().ToList();
            var ad = items.Single(i => i.GetProperty("AdvertisementCodeMobile").ValueKind == JsonValueKind.String);
            var reordered = new Dictionary<string, object>();
            foreach (var p in gallery.EnumerateObject()) reordered[p.Name] = p.Value;
            reordered["GalleryItems"] = new[] { ad }.Concat(items.Where(i => !i.Equals(ad))).ToList();
            // Posting to the operator data path makes the backend serve the reordered gallery. The
            // finally block puts the text back because the backend is shared by the whole
            // collection.
            _backend.Operator("data/tv2live/gallery.json", JsonSerializer.Serialize(reordered));
            try
            {
                using var app = new AppSession(_backend);
                app.WaitFor("Weboldalunk");
                app.Tap("Weboldalunk");

                _backend.WaitForRequest("\"GET\",\"host\":\"gahu.hit.gemius.pl\",\"path\":\"/redot.gif?id=prism-tv2live&extra=platform%3DPhone%7Cos%3DAndroid%7Caction%3DPageOpen%7Citem%3DGalleryPage\"");
                _backend.WaitForRequest("\"GET\",\"host\":\"gahu.hit.gemius.pl\",\"path\":\"/redot.gif?id=impression-creative-mobile\"");
                // The test waits for the last expected line first and then takes one snapshot of
                // the output, so the asserts below do not race the app.
                WaitForOutput(app, "[gemius] Action https://gahu.hit.gemius.pl category=UX [Android, Phone] action=GallerySelected label=Név: Weboldalunk - Típus: browser");
                var output = app.Output;
                Assert.Contains("[firebase] screen GalleryPage", output);
                Assert.Contains("[appcenter] event Screen {name=GalleryPage}", output);
                Assert.Contains("[gemius] FullPageview https://gahu.hit.gemius.pl typology=GalleryPage", output);
                Assert.Contains("[firebase] event GallerySelected {param0=UX [Android, Phone], param1=Név: Weboldalunk - Típus: browser, param2=0}", output);
                Assert.Contains("[appcenter] event Event {param0=UX [Android, Phone], param1=Név: Weboldalunk - Típus: browser, param2=0}", output);
            }
            finally
            {
                _backend.Operator("data/tv2live/gallery.json", original);
            }
        }

        /// <summary>
        /// Tags parses the body again on each access. It is empty when the body does not start with
        /// { or has no tags property.
        /// </summary>
        private sealed record LogEntry(string Method, string Host, string Path, string Body, string Authorization)
        {
            public string[] Tags => Body.StartsWith("{") && JsonDocument.Parse(Body).RootElement.TryGetProperty("tags", out var t)
                ? t.EnumerateArray().Select(x => x.GetString()).ToArray() : new string[0];
        }

        /// <summary>
        /// The log holds one JSON object per line. A null log, when the backend does not answer,
        /// gives an empty list, and a missing authorization field gives null.
        /// </summary>
        private List<LogEntry> LogEntries() => (_backend.Log() ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries)
            .Select(l => JsonDocument.Parse(l).RootElement)
            .Select(e => new LogEntry(e.GetProperty("method").GetString(), e.GetProperty("host").GetString(), e.GetProperty("path").GetString(),
                e.GetProperty("body").GetString(), e.TryGetProperty("authorization", out var a) ? a.GetString() : null))
            .ToList();

        /// <summary>
        /// Polls every 200 ms for up to 30 seconds and returns the earliest matching entry, which
        /// is why callers clear the log first.
        /// </summary>
        private LogEntry WaitForLogEntry(Func<LogEntry, bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                var entry = LogEntries().FirstOrDefault(condition);
                if (entry != null) { return entry; }
                if (DateTime.UtcNow > deadline) { throw new TimeoutException("no such request\n" + _backend.Log()); }
                Thread.Sleep(200);
            }
        }

        private static void WaitForOutput(AppSession app, string text)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!app.Output.Contains(text))
            {
                if (DateTime.UtcNow > deadline) { throw new TimeoutException("no output " + text + "\n" + app.Output); }
                Thread.Sleep(100);
            }
        }
    }
}
