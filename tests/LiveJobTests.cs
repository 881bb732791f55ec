/*
 * Drives the app end to end through an AppSession against the shared BackendFixture: taps, typed
 * text and raw Send commands go in, and each test asserts on the printed screen text, the app's
 * output and the backend's request log. Live frames are pushed with Operator, which also
 * overwrites backend data files before the app starts. One test puts its file back in finally; the
 * poll file writes are left in place. Private helpers poll the log, sign in, open a show's
 * function, and turn printed screen lines into control numbers so unlabelled controls can be
 * tapped. A second class checks that two timer types keep their pace when Interval is reassigned
 * while running.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELDENOR.Mobile.Tests
{
    /// <summary>
    /// Jobs 10, 11 and 13: comment, poll and the live second screen, used through the app on the
    /// device against the backend stand-in, with the operator pushing frames.
    /// </summary>
    [Collection("App")]
    public class LiveJobTests
    {
        /// <summary>
        /// The fixture is shared by every test in the App collection, so its request log and data
        /// files carry over between tests.
        /// </summary>
        private readonly BackendFixture _backend;

        public LiveJobTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public void CommentGoesToTheEventHubAndTheConfirmationShows()
        {
            // Disposing the session at the end of the test closes the app before the next test
            // starts one.
            using var app = new AppSession(_backend);
            OpenShowFunction(app, "Hozzászólás");

            // Before anything is typed, the send button must be printed as disabled.
            Assert.Contains("Küldés (disabled)", app.WaitFor("Szólj hozzá!"));
            app.Type("(editor)", "Nagyon jó volt a mai adás");
            // Typing must enable the send button; the check excludes the disabled form, because
            // plain Küldés also appears inside Küldés (disabled).
            app.WaitFor(s => s.Contains("Küldés") && !s.Contains("Küldés (disabled)"), "send enabled");
            app.Tap("Küldés");

            // After sending, the thank-you text appears and the button is disabled again because
            // the editor is empty.
            var screen = app.WaitFor("Köszönjük a hozzászólásodat!");
            Assert.Contains("Küldés (disabled)", screen);
            // The app must first fetch a comment token for show1 and then post the typed text to
            // that show's comment messages.
            _backend.WaitForRequest("/api/sas?mode=comment&appid=show1");
            _backend.WaitForRequest("/comment/show1/messages", "Nagyon jó volt a mai adás");
        }

        [Fact]
        public void PollVoteShowsResultsRefreshesOnPullAndTheRatingPromptAndPageAnswer()
        {
            using var app = new AppSession(_backend);
            SignInWithFacebook(app);
            OpenShowFunction(app, "Szavazás");

            // Waiting for an answer label ensures the poll has loaded before Bence is tapped.
            app.WaitFor("Csilla");
            app.Tap("Bence");
            app.WaitFor(s => s.Contains("| Szavazok") && !s.Contains("Szavazok (disabled)"), "send enabled");
            app.Tap("Szavazok");
            // The backend log holds request bodies with escaped quotes, so each needle carries
            // backslash-quote pairs; this one matches vote 1001 with the single answer 2.
            var vote = _backend.WaitForRequest("/vote/", "\\\"v\\\":1001", "\\\"a\\\":[2]");
            // The vote request must carry the Facebook-based session id.
            Assert.Contains("sid:facebook-", vote);
            var screen = app.WaitFor("Tetszik a SELDENOR Live?");
            // The results row pairs each answer with a whole-number percentage.
            Assert.Matches(@"Bence \| \d+%", screen);

            // The refresh check counts the result requests already in the log, then waits until at
            // least one more line appears.
            int results = Count("voteresult?voteid=1001");
            app.Tap("refresh");
            Wait(() => Count("voteresult?voteid=1001") > results, "a refreshed result");

            // The rating prompt's second control after its image opens the store listing; the
            // first control, tapped next, opens the rating page.
            app.Send($"tap {ControlAfter(app, "rating_m.png", 2)}");
            app.WaitFor(_ => app.Output.Contains("[open] https://play.google.com/store/apps/details?id=seldenor.mobile.vote"), "store opened");
            app.Send($"tap {ControlAfter(app, "rating_m.png", 1)}");
            app.WaitFor("RatingPage");

            // Job 12: the rating page sends the form to the rating hub, signed with the hub key.
            app.Send($"set {ControlAfter(app, "Dizájn:", 1)} 4");
            app.Send($"set {ControlAfter(app, "Funkciók:", 1)} 2");
            app.WaitFor(s => s.Contains("Dizájn: 4") && s.Contains("Funkciók: 2"), "labels following their sliders");
            app.Type("(editor)", "Tetszik");
            app.Tap("KÜLDÉS");
            // The rating form must go to the rating hub host, not to the show's backend paths.
            var rating = _backend.WaitForRequest("rating-namespace.servicebus.example", "/ratinghub/messages");
            Assert.Contains("SharedAccessSignature sr=", rating);
            // The body must hold Design 4 and Functions 2 from the sliders and the typed text as
            // Rating, in that order.
            Assert.Matches(@"Design\\"":4,.*Functions\\"":2,.*Rating\\"":\\""Tetszik", rating);
        }

        [Fact]
        public void SecondScreenShowsPushedFramesSharesVotesClicksAndPlaysTheQuiz()
        {
            using var app = new AppSession(_backend);
            SignInWithFacebook(app);
            // The standard frame is pushed before the live page opens, so the first frame fetched
            // is the welcome screen.
            _backend.Operator("show1/frame/standard", "");
            OpenShowFunction(app, "Élő");
            // Opening the live page first asks for the show1 SignalR address and then starts the
            // connection; the welcome text appears between those two requests.
            _backend.WaitForRequest("signalr.example", "/api/signal/signalr/show1");
            app.WaitFor("Üdvözlünk az élő adásban!");
            _backend.WaitForRequest("/signalr/show1/start");

            // The first control after the welcome text shares the frame; the share output must
            // report a positive byte count and the show1 hashtag.
            app.Send($"tap {ControlAfter(app, "Üdvözlünk az élő adásban!", 1)}");
            app.WaitFor(_ => Regex.IsMatch(app.Output, @"\[share\] [1-9]\d* bytes #show1\b"), "shared image");
            // Each frame kind is pushed in turn, and the test waits for text that only that kind
            // shows before pushing the next one.
            foreach (var (frame, shown) in new[] { ("message", "Hamarosan kezdődik a következő forduló."), ("quote", "Kovács Anna"),
                ("fullpage-image", "media/fullpage"), ("video", "media/video-poster"), ("web", "(web) https://cdn.example/web/live.html") })
            {
                _backend.Operator($"show1/frame/{frame}", "");
                app.WaitFor(shown);
            }

            _backend.Operator("show1/frame/vote-open-score", "");
            // The score slider opens at 5 in the range 1 to 10.
            app.WaitFor("(slider) 5 [1..10]");
            app.Set("(slider)", "8");
            app.WaitFor("(slider) 8 [1..10]");
            app.Tap("Pontszám elküldése");
            // The slider value is sent as the answer, so 8 goes out as a:[8] for vote 1104.
            _backend.WaitForRequest("/vote/", "\\\"v\\\":1104", "\\\"a\\\":[8]");
            // After voting, results are shown next to the slider, which still holds the score
            // voted.
            app.WaitFor(s => s.Contains("Pontszám | ") && s.Contains("(slider) 8 [1..10]"), "the score voted beside the results");

            _backend.Operator("show1/frame/vote-open-scorebuttons", "");
            app.WaitFor("(picker) : 1 [1 | 2 | 3 | 4 | 5]");
            // Set picks an index, not a value: index 2 of the list 1 to 5 is the third item, so
            // the picker shows 3 and the vote sends a:[3].
            app.Set("(picker)", "2");
            app.WaitFor("(picker) : 3 [");
            app.Tap("Pontszám elküldése");
            _backend.WaitForRequest("/vote/", "\\\"v\\\":1105", "\\\"a\\\":[3]");
            app.WaitFor(s => s.Contains("Pontszám | ") && s.Contains("(picker) : 3 ["), "the score button voted beside the results");
            // A raw vote frame whose n is 0 and x is 10 must rebuild the picker as the eleven
            // scores 0 to 10, starting at 0.
            _backend.Operator("show1/frame", "{\"i\":40,\"t\":6,\"h\":\"show1\",\"d\":{\"t\":0,\"v\":1106,\"s\":4,\"q\":{\"m\":\"Nulla és tíz között\"},"
                + "\"l\":1,\"a\":[{\"i\":1,\"m\":\"Pontszám\",\"c\":0}],\"c\":4,\"n\":0,\"x\":10}}");
            app.WaitFor("(picker) : 0 [0 | 1 | 2 | 3 | 4 | 5 | 6 | 7 | 8 | 9 | 10]");

            _backend.Operator("show1/frame/vote-open-yesno", "");
            // Tapping Igen sends answer id 2 for vote 1103.
            app.Tap("Igen");
            _backend.WaitForRequest("/vote/", "\\\"v\\\":1103", "\\\"a\\\":[2]");
            app.WaitFor(s => Regex.IsMatch(s, @"Igen \| \d+%"), "yes/no results");

            _backend.Operator("show1/frame/clicker-open", "");
            app.WaitFor("Hamarosan indul a kattintóverseny!");
            int clicker = app.Control("clicker_m.png");
            // Five taps on the clicker image must come back as a single message with a
            // ClickerResult of 5.
            for (int i = 0; i < 5; i++) { app.Send($"tap {clicker}"); }
            _backend.WaitForRequest("/clicker/11/messages", "{\\\"ClickerResult\\\":5}");

            _backend.Operator("show1/frame/quiz-waiting", "");
            // The waiting frame shows the player's 1000 Ft wallet.
            app.WaitFor("1000 Ft");
            _backend.Operator("show1/frame/quiz-open", "");
            // The countdown must be a line of its own reading 00:10 to 00:29, which shows the quiz
            // is open.
            app.WaitFor(s => Regex.IsMatch(s, @"^00:[12]\d$", RegexOptions.Multiline), "countdown");
            // The second control after a door's label places a stake; here it puts 500 Ft on door
            // 1.
            app.Send($"tap {ControlAfter(app, "1. ajtó", 2)}");
            app.WaitFor(s => Regex.IsMatch(s, @"1\. ajtó \| \(image [^)]*\) \| 500 Ft"), "500 on door 1");
            // Setting door 2's slider to 30 stakes 300 Ft and leaves 1000 − 500 − 300 = 200 Ft.
            app.Send($"set {ControlAfter(app, "2. ajtó", 1)} 30");
            app.WaitFor(s => Regex.IsMatch(s, @"2\. ajtó \| \(image [^)]*\) \| 300 Ft") && Regex.IsMatch(s, @"^200 Ft\s*$", RegexOptions.Multiline), "300 on door 2, 200 left");
            // The same control on door 3 takes the remaining 200 Ft, so the wallet line drops to 0
            // Ft.
            app.Send($"tap {ControlAfter(app, "3. ajtó", 2)}");
            app.WaitFor(s => Regex.IsMatch(s, @"3\. ajtó \| \(image [^)]*\) \| 200 Ft") && Regex.IsMatch(s, @"^0 Ft\s*$", RegexOptions.Multiline), "the rest on door 3");
            // The first control after the countdown stops the quiz, and the answers go out with m
            // set to true.
            app.Send($"tap {ControlAfter(app, "00:", 1)}");
            var answers = _backend.WaitForRequest("/quiz/11/messages", "\\\"m\\\":true");
            // Stakes are listed per door in door order: 500, 300 and 200.
            Assert.Contains("{\\\"i\\\":1,\\\"c\\\":500},{\\\"i\\\":2,\\\"c\\\":300},{\\\"i\\\":3,\\\"c\\\":200}", answers);
            // No t field in the answers may hold a string starting with a minus sign.
            Assert.DoesNotContain("\\\"t\\\":\\\"-", answers);
            app.WaitFor("Statisztika");
            _backend.WaitForRequest("/api/quizstatistics?gameId=1&quizId=11");

            _backend.Operator("show1/frame/quiz-result", "");
            // Doors 1 and 3 count and door 2 does not, so the credit is 500 + 200 = 700 Ft, and
            // the 300 Ft stake must not be printed.
            app.WaitFor(s => Regex.IsMatch(s, @"^700 Ft\s*$", RegexOptions.Multiline) && !s.Contains("300 Ft"), "credit without the wrong door's stake");

            // The studio closes the next quiz before the player stops it: the stake is the credit.
            var quiz = "{\"i\":40,\"r\":100,\"t\":9,\"s\":true,\"h\":\"show1\",\"d\":{\"g\":1,\"i\":12,\"n\":2,\"s\":1,\"q\":{\"m\":\"Melyik ajtó?\"},"
                + "\"a\":[{\"i\":1,\"m\":\"1. ajtó\",\"c\":0},{\"i\":2,\"m\":\"2. ajtó\",\"c\":0},{\"i\":3,\"m\":\"3. ajtó\",\"c\":0}],\"l\":2,\"w\":[],\"m\":100}}";
            _backend.Operator("show1/frame", quiz);
            app.WaitFor(s => s.Contains("(slider)") && Regex.IsMatch(s, @"^00:[12]\d$", RegexOptions.Multiline), "the next quiz open");
            app.Send($"tap {ControlAfter(app, "1. ajtó", 2)}");
            // The next quiz starts from the 700 Ft credit, so a 300 Ft stake on door 1 leaves 400
            // Ft.
            app.WaitFor(s => Regex.IsMatch(s, @"1\. ajtó \| \(image [^)]*\) \| 300 Ft") && Regex.IsMatch(s, @"^400 Ft\s*$", RegexOptions.Multiline), "300 on door 1");
            // Only the inner "s":1, is replaced, because the outer state field is "s":true;
            // changing it to 2 closes the quiz while the player has not stopped.
            _backend.Operator("show1/frame", quiz.Replace("\"s\":1,", "\"s\":2,"));
            // The app answers the close with m set to false, meaning the player did not stop.
            _backend.WaitForRequest("/quiz/12/messages", "\\\"m\\\":false");
            Thread.Sleep(500);
            // The same closing frame is pushed again after half a second, and the screen must then
            // show the 300 Ft stake as the whole credit.
            _backend.Operator("show1/frame", quiz.Replace("\"s\":1,", "\"s\":2,"));
            app.WaitFor(s => Regex.IsMatch(s, @"^300 Ft\s*$", RegexOptions.Multiline), "the stake as the credit");

            // Leaving the live page must abort the SignalR connection.
            app.Send("back");
            _backend.WaitForRequest("/signalr/show1/abort");
        }

        [Fact]
        public void PollPageOpenedAgainShowsTheScoreVoted()
        {
            // The poll file for show2 becomes a score vote that opens at 5 in the range 1 to 10,
            // as the slider text below shows.
            _backend.Operator("data/show2/poll.json", "{\"z\":1,\"t\":0,\"v\":2104,\"s\":4,\"q\":{\"m\":\"Hány pontot adsz?\"},\"l\":1,"
                + "\"a\":[{\"i\":1,\"m\":\"Pontszám\",\"c\":0}],\"c\":3,\"n\":1,\"x\":10,\"d\":5}");
            using var app = new AppSession(_backend);
            SignInWithFacebook(app);
            OpenShowFunction(app, "Szavazás", "Kvízest");

            // Set finds the slider by its full printed text, so it would fail if the starting
            // value were not 5.
            app.Set("(slider) 5 [1..10]", "8");
            app.WaitFor(s => s.Contains("(slider) 8 [1..10]") && s.Contains("| Szavazok") && !s.Contains("Szavazok (disabled)"), "send enabled");
            app.Tap("Szavazok");
            _backend.WaitForRequest("/vote/", "\\\"v\\\":2104", "\\\"a\\\":[8]");
            app.WaitFor("Pontszám | ");
            app.Send("back");
            app.Tap("Szavazás");
            // When the poll page is opened again, it must start on the results and the score 8
            // voted earlier.
            app.WaitFor(s => s.StartsWith("=== PollPage") && s.Contains("Pontszám | ") && s.Contains("(slider) 8 [1..10]"), "the score voted on the poll opened again");
        }

        [Fact]
        public void ALiveScreenWhoseSignalRAddressHasNoPathFetchesTheCurrentFrameFromThatHost()
        {
            const string config = "data/show2/startconfig-production.json";
            // The untouched config is read from the backend's source data folder, three levels
            // above the built backend assembly.
            var original = File.ReadAllText(Path.Combine(Path.GetDirectoryName(AppSession.Built("stubs/Backend", "Backend.dll"))!, "../../..", config));
            // The SignalR address is reduced to the bare host with no path.
            _backend.Operator(config, original.Replace("https://signalr.example/signalr/show2", "https://signalr.example"));
            try
            {
                using var app = new AppSession(_backend);
                OpenShowFunction(app, "Élő", "Kvízest");
                // Even without a path, the live screen must fetch the current frame from that host
                // under /api/signal/.
                _backend.WaitForRequest("\"host\":\"signalr.example\",\"path\":\"/api/signal/");
            }
            finally
            {
                // The original config is written back even when the test fails, because other
                // tests open show2 too.
                _backend.Operator(config, original);
            }
        }

        [Fact]
        public async Task ScrollPollSendsOnlyAChosenAnswerAndShowsItsResultEvenAtZeroPercent()
        {
            // Vote 2106 lists two answers; the picker below starts with nothing chosen.
            _backend.Operator("data/show2/poll.json", "{\"z\":1,\"t\":0,\"v\":2106,\"s\":4,\"q\":{\"m\":\"Hányadik lesz Csilla?\"},\"l\":1,"
                + "\"a\":[{\"i\":1,\"m\":\"1. helyezett\",\"c\":0},{\"i\":2,\"m\":\"2. helyezett\",\"c\":0}],\"c\":5}");
            // 201 other viewers pick the first place, so one vote for the second place is 0 %.
            using var http = new HttpClient(new HttpClientHandler { UseProxy = false });
            // Votes are posted straight to the backend with a vote token, so they count like votes
            // from other viewers.
            var sas = (string)JObject.Parse(await http.GetStringAsync($"http://127.0.0.1:{_backend.Port}/api/sas?mode=vote&id=2106"))["SASToken"];
            for (int i = 0; i < 201; i++)
            {
                // Each of the 201 posts chooses answer 1, so one app vote for answer 2 is 1 of
                // 202, about 0.5 %, and it must print as 0%.
                var vote = new HttpRequestMessage(HttpMethod.Post, $"http://127.0.0.1:{_backend.Port}/vote/2106/messages") { Content = new StringContent("{\"v\":2106,\"a\":[1]}") };
                vote.Headers.TryAddWithoutValidation("Authorization", sas);
                (await http.SendAsync(vote)).EnsureSuccessStatusCode();
            }
            using var app = new AppSession(_backend);
            SignInWithFacebook(app);
            OpenShowFunction(app, "Szavazás", "Kvízest");

            // With no choice yet, the picker prints a dash and the send button stays disabled.
            Assert.Contains("Szavazok (disabled)", app.WaitFor("(picker) : - [1. helyezett | 2. helyezett]"));
            // Index 1 is the second item, so the vote sends a:[2].
            app.Set("(picker)", "1");
            app.WaitFor(s => s.Contains("(picker) : 2. helyezett") && s.Contains("| Szavazok") && !s.Contains("Szavazok (disabled)"), "send enabled");
            app.Tap("Szavazok");
            _backend.WaitForRequest("/vote/", "\\\"v\\\":2106", "\\\"a\\\":[2]");
            // The chosen answer's row must appear even though its share rounds to zero.
            app.WaitFor("2. helyezett | 0%");
        }

        /// <summary>
        /// Polls the condition every 200 ms and throws a timeout naming the missing thing after 30
        /// seconds.
        /// </summary>
        private void Wait(Func<bool> condition, string what)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) { throw new TimeoutException("no " + what); }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Counts the backend log lines that contain the text, for before-and-after comparisons.
        /// </summary>
        private int Count(string text) => _backend.Log().Split('\n').Count(l => l.Contains(text));

        /// <summary>
        /// Signs in from the gallery: the login page lists the providers, its switch is turned on,
        /// and the Facebook button is tapped. The helper returns once the gallery shows no BELÉPÉS
        /// button.
        /// </summary>
        private static void SignInWithFacebook(AppSession app)
        {
            app.WaitFor("Kvízest");
            app.Tap("BELÉPÉS");
            app.WaitFor("Microsoft");
            app.Set("(switch) off", "on");
            app.Tap("Facebook");
            app.WaitFor(s => s.Contains("GalleryPage") && s.Contains("Kvízest") && !s.Contains("BELÉPÉS"), "signed-in gallery");
        }

        /// <summary>
        /// Opens a function from a show's page; show defaults to Esti Show, and the page counts as
        /// loaded once Élő rádió is printed.
        /// </summary>
        private static void OpenShowFunction(AppSession app, string function, string show = "Esti Show")
        {
            app.WaitFor("Kvízest");
            app.Tap(show);
            app.WaitFor("Élő rádió");
            app.Tap(function);
        }

        /// <summary>
        /// The number of the n-th control printed after the line that holds the text.
        /// </summary>
        private static int ControlAfter(AppSession app, string text, int n)
        {
            // Lines are read from the first screen that contains the text, so the control numbers
            // belong to that screen.
            var screen = app.WaitFor(text);
            var lines = screen.Split('\n');
            // The search starts at the first line that holds the text; a later line with the same
            // text is ignored.
            int start = Array.FindIndex(lines, l => l.Contains(text));
            // Only lines that start with a bracketed number count as controls, and n counts from
            // 1; ElementAt throws if there are fewer than n such lines.
            var control = lines.Skip(start + 1).Select(l => Regex.Match(l, @"^\[(\d+)\]")).Where(m => m.Success).ElementAt(n - 1);
            return int.Parse(control.Groups[1].Value);
        }
    }
}

namespace SELDENOR.Mobile.Tests
{
    /// <summary>
    /// Rules the live jobs rest on.
    /// </summary>
    public class LiveRulesTests
    {
        /// <summary>
        /// dynamic lets one test body drive both timer types through the members they both expose.
        /// </summary>
        [Theory]
        [InlineData(typeof(SELDENOR.Mobile.Core.Utils.Timer))]
        [InlineData(typeof(SELDENOR.Mobile.Core.Utils.TimerWithTaskDelay))]
        public void ATimerWhoseIntervalChangesWhileRunningKeepsItsPace(Type type)
        {
            // The clicker and quiz-statistics polls pick a new interval after every request; the
            // door game's status timer is a task-delay timer.
            using dynamic timer = Activator.CreateInstance(type);
            // Interval is set before Start so the first run already uses 300 ms.
            timer.Interval = TimeSpan.FromMilliseconds(300);
            int ticks = 0;
            timer.Tick += (EventHandler)((s, e) => Interlocked.Increment(ref ticks));
            timer.Start();
            // Interval is reassigned five times while the timer runs; the check below shows the
            // ticks keep a steady pace.
            for (int i = 0; i < 5; i++) { timer.Interval = TimeSpan.FromMilliseconds(300); }
            // A busy pool may start the run late, so the pace is counted from the first tick.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref ticks) > 0, 10000));
            int first = Volatile.Read(ref ticks);
            Thread.Sleep(1000);
            timer.Stop();

            // At 300 ms, one second holds about three ticks (1000 / 300 ≈ 3.3), so 1 to 4 allows
            // for scheduling jitter.
            Assert.InRange(ticks - first, 1, 4);
        }
    }
}
