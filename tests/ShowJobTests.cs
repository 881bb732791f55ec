/*
 * Starts the app against the shared backend and checks what the user reaches from the first
 * screens: the update gate, QA mode, the gallery items, an advertisement and a show's page with
 * its functions and radio. Several tests rewrite a backend data file with Operator and put it back
 * in finally, so later tests in the App collection see the original data. DataFile finds the
 * source copy of each file by walking up to the solution folder, and helpers wait on printed
 * output or step back to a named page.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SELDENOR.Mobile.Tests
{
    /// <summary>
    /// Jobs 2–5: update gate, QA mode, gallery home and show page, each through the app started as the device does.
    /// </summary>
    [Collection("App")]
    public class ShowJobTests
    {
        /// <summary>
        /// These paths name the files the backend serves; DataFile reads the same files from the
        /// source tree.
        /// </summary>
        private const string StartConfig = "data/tv2live/startconfig-production.json";
        private const string Gallery = "data/tv2live/gallery.json";

        private readonly BackendFixture _backend;

        public ShowJobTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public void UpdateGateShowsTheUpdatePageOrTheDictionaryAlert()
        {
            var original = File.ReadAllText(DataFile("tv2live/startconfig-production.json"));
            try
            {
                // A raised MinimumVersion must block the app with the update page, whose button
                // opens the store.
                _backend.Operator(StartConfig, Raised(original, "MinimumVersion"));
                using (var app = new AppSession(_backend))
                {
                    app.WaitFor("UpdatePage");
                    app.Tap("FRISSÍTÉS");
                    WaitForOutput(app, "[open] https://play.google.com/store/apps/details");
                }

                // A raised ActualVersion must still open the gallery, with a warning alert over
                // it.
                _backend.Operator(StartConfig, Raised(original, "ActualVersion"));
                using (var app = new AppSession(_backend))
                {
                    var gallery = app.WaitFor("--- alert: Figyelmeztetés");
                    Assert.StartsWith("=== GalleryPage", gallery);
                    Assert.Contains("Elérhető az alkalmazás új verziója. Frissíts az áruházból!", gallery);
                }
            }
            finally
            {
                _backend.Operator(StartConfig, original);
            }
        }

        [Fact]
        public void QaModeLoadsTheQaStartConfigAndSettingsShowTheBuild()
        {
            // Started from the QA link, the app must fetch the -qa start config and show version
            // 1.0.0 (1) in its settings.
            using var app = new AppSession(_backend, "tv2vote://QA");

            app.WaitFor("GalleryPage");
            _backend.WaitForRequest("config-", "/tv2live/startconfig", "-qa.json");
            app.Tap("beállítások");
            app.WaitFor("Verzió: 1.0.0 (1)");
        }

        [Fact]
        public void GalleryItemsOpenWhatTheirKindSays()
        {
            using var app = new AppSession(_backend);
            app.WaitFor("GalleryPage");

            // Each tap checks the kind of the tapped item: a large image, a details page with a
            // web view, a video activity, an external link, the poll page, and finally a show's
            // first screen.
            app.Tap("A hét képe");
            app.WaitFor("(image https://cdn.example/media/gallery-image-large_m.png)");
            BackTo(app, "GalleryPage");

            app.Tap("Műsorajánló");
            Assert.StartsWith("=== GalleryDetailsPage", app.WaitFor("(web) https://cdn.example/web/info.html"));
            BackTo(app, "GalleryPage");

            app.Tap("Előzetes");
            app.WaitFor("=== VideoActivity");
            Assert.Contains("[video] play https://cdn.example/media/clip.mp4", app.Output);
            BackTo(app, "GalleryPage");

            app.Tap("Weboldalunk");
            WaitForOutput(app, "[open] https://www.example/musorok");

            app.Tap("Szavazz most!");
            app.WaitFor("=== PollPage");
            BackTo(app, "GalleryPage");

            app.Tap("Esti Show");
            app.WaitFor("Élő rádió");
            Assert.StartsWith("=== FirstScreenPage", app.Screen);
        }

        [Fact]
        public void AnAdvertisementItemShowsItsCreativeWithTheGallery()
        {
            // A creative that answers late and whose file name has no size part.
            var creative = "<creative><creativeURL>https://cdn.example/media/banner.png</creativeURL><Impression>https://gahu.hit.gemius.pl/redot.gif?id=late</Impression><ClickThrough>https://www.example/hirdetes</ClickThrough></creative>";
            // Port 0 lets the system choose a free loopback port, which is read back from
            // LocalEndpoint below.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // The server reads one request, waits three seconds, and then answers with a fixed
            // HTTP response that closes the connection, which makes the creative arrive late.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await server.AcceptTcpClientAsync();
                    await client.GetStream().ReadAsync(new byte[4096]);
                    await Task.Delay(3000);
                    // Content-Length uses the string length, which equals the byte count because
                    // the creative is all ASCII.
                    await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {creative.Length}\r\nConnection: close\r\n\r\n{creative}"));
                }
            });
            var original = File.ReadAllText(DataFile("tv2live/gallery.json"));
            try
            {
                // The gallery's creative address is pointed at the local server.
                _backend.Operator(Gallery, original.Replace("https://cdn.example/gemius/creative-mobile.xml", $"http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/creative.xml"));
                using var app = new AppSession(_backend);
                // Even though the creative arrives late, its image must appear next to the
                // Hirdetés label, and a tap must open its click-through link.
                Assert.Contains("(image https://cdn.example/media/banner.png) | Hirdetés", app.WaitFor("Hirdetés"));
                app.Tap("Hirdetés");
                WaitForOutput(app, "[open] https://www.example/hirdetes");
            }
            finally
            {
                _backend.Operator(Gallery, original);
                // Stopping the listener ends the accept loop's wait.
                server.Stop();
            }
        }

        [Fact]
        public void ShowPageAppliesItsDesignAndOpensEachFunction()
        {
            using var app = new AppSession(_backend);
            app.WaitFor("GalleryPage");
            Thread.Sleep(700); // the gallery sets its bar again half a second after it appears
            app.Tap("Esti Show");

            // The show page counts as designed only once its bar colours, the file cache and an
            // image are printed together.
            var show = app.WaitFor(s => s.Contains("(bar colours) background #FFE53935, text #FFFFFFFF") && s.Contains("FileCache") && s.Contains("| (image "), "show design");
            Assert.StartsWith("=== FirstScreenPage", show);
            // The logo and the sponsor image must be fetched with the _m size suffix.
            _backend.WaitForRequest("cdn.example", "/media/show1-logo_m.png");
            _backend.WaitForRequest("cdn.example", "/media/show1-sponsor_m.png");

            // Each function must open its own page type, and going back must return to the show
            // page.
            foreach (var (function, page) in new[] { ("Élő", "SecondScreenPage"), ("Szavazás", "PollPage"), ("Hozzászólás", "CommentPage"), ("Videótár", "HierarchicalItemsPage"), ("Ajtós játék", "StandaloneQuizGamePage"), ("Műsorinfó", "WebViewPage") })
            {
                app.Tap(function);
                app.WaitFor("=== " + page);
                BackTo(app, "FirstScreenPage");
            }

            // The radio button toggles between play and pause, and its image switches between stop
            // and play.
            app.Tap("Élő rádió");
            WaitForOutput(app, "[audio] play https://cdn.example/media/stream.mp3");
            app.WaitFor("Élő rádió | (image https://cdn.example/media/stop_m.png)");
            app.Tap("Élő rádió");
            WaitForOutput(app, "[audio] pause https://cdn.example/media/stream.mp3");
            app.WaitFor("Élő rádió | (image https://cdn.example/media/play_m.png)");
        }

        [Fact]
        public void AnAudioFunctionWithoutAStreamLeavesTheShowPageWorking()
        {
            var original = File.ReadAllText(DataFile("show1/gallery.json"));
            try
            {
                // With an empty stream address, tapping the radio must not crash the app.
                _backend.Operator("data/show1/gallery.json", original.Replace("\"https://cdn.example/media/stream.mp3\"", "\"\""));
                using var app = new AppSession(_backend);
                app.WaitFor("GalleryPage");
                app.Tap("Esti Show");
                app.Tap("Élő rádió");
                BackTo(app, "GalleryPage");
                Assert.DoesNotContain("[crash]", app.Output);
            }
            finally
            {
                _backend.Operator("data/show1/gallery.json", original);
            }
        }

        [Fact]
        public void AShowStillOpensAndPlaysItsAudioWhileItsDesignLoadsOrWithoutOne()
        {
            const string ShowConfig = "data/show2/startconfig-production.json";
            var original = File.ReadAllText(DataFile("show2/startconfig-production.json"));
            try
            {
                // The design host answers a web page, so the design is still being fetched again.
                _backend.Operator(ShowConfig, original.Replace("https://config-primary.example/show2/design.json", "https://cdn.example/web/info.html"));
                using (var app = new AppSession(_backend))
                {
                    app.WaitFor("GalleryPage");
                    app.Tap("Kvízest");
                    app.WaitFor("Élő rádió");
                    app.Tap("Élő rádió");
                    app.Tap("Műsorinfó");
                    app.WaitFor("=== WebViewPage");
                    Assert.DoesNotContain("[crash]", app.Output);
                }

                // No design of this version and none kept: the show goes on without one.
                _backend.Operator(ShowConfig, original.Replace("\"Version\": 1,", "\"Version\": 2,"));
                // Other tests in the collection overwrite show2's poll file, so it is reset from
                // the source data before the poll is opened.
                _backend.Operator("data/show2/poll.json", File.ReadAllText(DataFile("show2/poll.json")));
                using (var app = new AppSession(_backend))
                {
                    app.WaitFor("GalleryPage");
                    app.Tap("Kvízest");
                    app.WaitFor("Élő rádió");
                    app.Tap("Élő rádió");
                    WaitForOutput(app, "[audio] play https://cdn.example/media/stream.mp3");
                    app.Tap("Szavazás");
                    app.WaitFor("Tetszett a mai adás?");
                    Assert.DoesNotContain("[crash]", app.Output);
                }
            }
            finally
            {
                _backend.Operator(ShowConfig, original);
            }
        }

        /// <summary>
        /// Changes the field's "1.0" to "2.0"; the assertion fails if the config did not hold that
        /// exact text, rather than running the test on an unchanged config.
        /// </summary>
        private static string Raised(string config, string field)
        {
            var raised = config.Replace($"\"{field}\": \"1.0\"", $"\"{field}\": \"2.0\"");
            Assert.NotEqual(config, raised);
            return raised;
        }

        private static void BackTo(AppSession app, string page)
        {
            app.Send("back");
            app.WaitFor("=== " + page);
        }

        /// <summary>
        /// Waits up to 30 seconds, polling every 100 ms, and puts the app's whole output into the
        /// timeout message.
        /// </summary>
        private static void WaitForOutput(AppSession app, string text)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!app.Output.Contains(text))
            {
                if (DateTime.UtcNow > deadline) { throw new TimeoutException($"no output {text}\n{app.Output}"); }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Walks up from the test binaries until it reaches the folder that holds the solution
        /// file, then resolves the path under the backend's data folder.
        /// </summary>
        private static string DataFile(string path)
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "SELDENOR.Mobile.sln"))) { root = Path.GetDirectoryName(root.TrimEnd('/')); }
            return Path.Combine(root, "stubs/Backend/data", path);
        }
    }
}
