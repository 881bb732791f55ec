/*
 * Tests a show's list screens and its door game at two levels. ListAndQuizJobTests drives the app
 * in a device process against the shared backend. It reaches a show function through
 * OpenShowFunction and reads the backend's quiz database file to know which door is right.
 * DoorGameRulesTests instead builds the game's view model in-process on FormsTestPlatform and sets
 * its state directly to check level choice and how door taps place credit. Its data service is a
 * DispatchProxy that records the levels asked for and serves no quizzes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.ViewModels;
using SELDENOR.Mobile.Vote;
using SELDENOR.Mobile.Vote.Helpers;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELDENOR.Mobile.Tests
{
    [Collection("App")]
    public class ListAndQuizJobTests
    {
        private readonly BackendFixture _backend;

        public ListAndQuizJobTests(BackendFixture backend)
        {
            _backend = backend;
        }

        private static void OpenShowFunction(AppSession app, string function)
        {
            app.WaitFor("GalleryPage");
            app.Tap("Esti Show");
            app.WaitFor("FirstScreenPage");
            app.Tap(function);
        }

        /// <summary>
        /// The log is not cleared in this class, so callers compare the count with one taken
        /// earlier rather than with zero.
        /// </summary>
        private int Fetches(string path) => _backend.Log().Split('\n').Count(l => l.Contains(path));

        [Fact]
        public void ListsShowTheirItemsRefreshAndOpenEachElementKind()
        {
            using var app = new AppSession(_backend);
            OpenShowFunction(app, "Videótár");
            app.WaitFor("Kártyák – Esti Show");
            var fetched = Fetches("/show1/list-default.json");

            app.Tap("pull to refresh");
            // A refresh is proven by a further fetch of the list file while the list is still on
            // screen.
            app.WaitFor(s => Fetches("/show1/list-default.json") > fetched && s.Contains("pull to refresh"), "the list fetched again");
            app.Tap("Összefoglaló videó");
            app.WaitFor("(video playing) https://cdn.example/media/clip.mp4");
            app.Send("back");
            app.Tap("Weboldal");
            // Opening a web address shows no new screen, so the wait checks the device output for
            // the open line instead.
            app.WaitFor(s => app.Output.Contains("[open] https://www.example/cikk"), "the browser address opened");
            app.Tap("Kártyák");
            app.WaitFor(s => s.Contains("Kártyák") && !s.Contains("Nagy képek"), "the card list");
            app.Tap("Kulisszák mögött");
            app.WaitFor("VideoDetailsPage");
            app.Tap("LEJÁTSZÁS");

            app.WaitFor("(video playing) https://cdn.example/media/clip.mp4");
            _backend.WaitForRequest("/video/clip2.xml");
        }

        /// <summary>
        /// Loaded once for the class: everything after the first line of the file is parsed as a
        /// JSON array of quizzes.
        /// </summary>
        private static readonly JArray QuizDb = JArray.Parse(File.ReadAllText(DataFile("stubs/Backend/data/quiz/quizdb.json")).Split('\n', 2)[1]);

        private static string DataFile(string path)
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "SELDENOR.Mobile.sln"))) { root = Path.GetDirectoryName(root.TrimEnd('/')); }
            return Path.Combine(root, path);
        }

        // Picks the first offered category and returns the texts of the right and of a wrong answer.
        private static (string Right, string Wrong) PlayCategory(AppSession app)
        {
            // The category choice is the screen that has buttons but neither the start button nor
            // the open-doors button.
            var choice = app.WaitFor(s => s.Contains("(button)") && !s.Contains("Játék indítása") && !s.Contains("Ajtók nyitása"), "the categories");
            app.Send($"tap {Regex.Match(choice, @"^\[(\d+)\] \(button\)", RegexOptions.Multiline).Groups[1].Value}");
            var screen = app.WaitFor("Ajtók nyitása");
            // The quiz is the one whose question text is on screen. The right answer is the one
            // whose AnswerId equals RightAnswerId, and the wrong one is the first other answer.
            var quiz = QuizDb.First(q => screen.Contains((string)q["Question"]));
            var answers = quiz["Answers"].ToList();
            return ((string)answers.First(a => (uint)a["AnswerId"] == (uint)quiz["RightAnswerId"])["Text"],
                    (string)answers.First(a => (uint)a["AnswerId"] != (uint)quiz["RightAnswerId"])["Text"]);
        }

        /// <summary>
        /// Returns an empty string when the row is missing, so the EndsWith checks fail and the
        /// wait goes on.
        /// </summary>
        private static string Row(string screen, string answer) => screen.Split('\n').FirstOrDefault(l => l.Contains($"(item) {answer} |"))?.TrimEnd() ?? "";

        // The number of the first control of a kind after the answer's row.
        private static int ControlOfAnswer(AppSession app, string answer, string kind)
        {
            var lines = app.Screen.Split('\n');
            var row = Array.FindIndex(lines, l => l.Contains($"(item) {answer} |"));
            // Reads the current screen without waiting and takes the first control of that kind on
            // a line below the answer's row.
            return int.Parse(Regex.Match(lines.Skip(row + 1).First(l => l.Contains($"({kind})")), @"^\[(\d+)\]").Groups[1].Value);
        }

        [Fact]
        public void DoorGameTakesStakesKeepsTheCreditOfTheRightDoorAndPostsTheResult()
        {
            using var app = new AppSession(_backend);
            OpenShowFunction(app, "Ajtós játék");
            app.Tap("Játék indítása");
            var (right, wrong) = PlayCategory(app);
            // The quiz database must have been fetched from cdn.example before any stakes are
            // placed.
            _backend.WaitForRequest("cdn.example", "/quiz/quizdb.bin");

            // A slider value of 40 shows as 400 Ft on the wrong door's row.
            app.Send($"set {ControlOfAnswer(app, wrong, "slider")} 40");
            app.WaitFor(s => Row(s, wrong).EndsWith("| 400 Ft"), "400 on the wrong door");
            // A tap places the rest on the right door: 600 Ft, leaving 0 Ft to place. Together
            // with the 400 Ft, the asserts imply 1000 Ft of credit at the start.
            app.Send($"tap {ControlOfAnswer(app, right, "tap")}");
            app.WaitFor(s => Row(s, right).EndsWith("| 600 Ft") && s.Contains("\n0 Ft"), "the unplaced 600 on the right door");
            app.Tap("Ajtók nyitása");
            app.WaitFor(s => Row(s, wrong).EndsWith("OpenDoor.png)"), "the wrong door opened");
            app.WaitFor(s => s.Contains("(button)") && !s.Contains("Ajtók nyitása") && !s.Contains("Játék indítása"), "the next category choice", 15);

            app.Send("back");
            app.WaitFor("FirstScreenPage");
            app.Tap("Ajtós játék");
            // Reopening the game shows as the prize the 600 Ft kept on the right door.
            app.WaitFor("Nyeremény: 600");
            app.Tap("Játék indítása");
            (right, wrong) = PlayCategory(app);
            Assert.Contains("2/8", app.Screen);
            // This time the whole 600 Ft goes on the wrong door.
            app.Send($"tap {ControlOfAnswer(app, wrong, "tap")}");
            app.WaitFor(s => Row(s, wrong).EndsWith("| 600 Ft"), "the stake on the wrong door");
            app.Tap("Ajtók nyitása");

            app.WaitFor("Nyeremény: 0", 20);
            // The log line is JSON whose body field holds the posted JSON as a string, so it is
            // parsed twice.
            var result = JObject.Parse((string)JObject.Parse(_backend.WaitForRequest("/api/StandaloneGSResult"))["body"]);
            Assert.Equal(0u, (uint)result["c"]);
            Assert.Equal(1u, (uint)result["n"]);
            Assert.Equal("show1", (string)result["i"]);
        }
    }

    public class DoorGameRulesTests
    {
        // A data service that serves an empty quiz database and notes the level asked for.
        public class QuizData : DispatchProxy
        {
            /// <summary>
            /// Each level passed to GetRandomStandaloneQuizzes, in call order.
            /// </summary>
            public readonly List<uint> Levels = new List<uint>();

            /// <summary>
            /// Only the two methods the game needs are answered. Any other call throws
            /// NotSupportedException and fails the test.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == nameof(IDataService.GetRandomStandaloneQuizzes)) { Levels.Add((uint)args[1]); return Task.FromResult(Enumerable.Empty<StandaloneGameQuiz>()); }
                if (method.Name == nameof(IDataService.UpdateStandaloneQuizGameDatabase)) { return Task.FromResult(true); }
                throw new NotSupportedException(method.Name);
            }
        }

        private static StandaloneQuizGameViewModel NewGame(IDataService data)
        {
            // Forms must be set up before App and the view models are built. Each game also gets a
            // fresh data directory.
            FormsTestPlatform.Init();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            _ = new App();
            var program = new ProgramViewModel(data, null, null, new MobileApplication { AppID = "show1" }, null, null, null, null)
            {
                ProgramStartConfig = new SELDENOR.Mobile.Core.Models.Config.AppSettings { StandaloneGSDBUrl = "https://cdn.example/quiz/quizdb.bin", StandaloneGSDBModifiedAt = new DateTime(2024, 1, 1) }
            };
            return new StandaloneQuizGameViewModel(program, new ApplicationFunction(), data, new Settings());
        }

        [Fact]
        public void CategoriesAreOfTheLevelOfTheGameThatGoesOn()
        {
            var data = DispatchProxy.Create<IDataService, QuizData>();
            var game = NewGame(data);
            var levels = new List<uint>();

            foreach (var active in new[]
            {
                new StandaloneGame { Level = 2, AvailableCredit = 600, NumberOfQuiz = 3, QuizNumber = 8 },
                new StandaloneGame { Level = 2, AvailableCredit = 0, NumberOfQuiz = 4, QuizNumber = 8 },
                new StandaloneGame { Level = 3, AvailableCredit = 900, NumberOfQuiz = 8, QuizNumber = 8 },
            })
            {
                // Setting the active game and moving to Choice makes the view model pick a level
                // and ask the data service for that level's categories.
                game.ActiveGame = active;
                game.SetGameStatusCommand.Execute(StandaloneGameQuizStatus.Choice);
                levels.Add(game.Level);
            }

            // Level 2 with 600 Ft of credit stays at 2. Level 2 with no credit, and level 3 at its
            // eighth of eight quizzes, both fall to 1.
            Assert.Equal(new uint[] { 2, 1, 1 }, levels);
            // The data service was asked for exactly the levels the view model reports, in the
            // same order.
            Assert.Equal(levels, ((QuizData)(object)data).Levels);
        }

        [Fact]
        public void DoorTapsPlaceNoMoreThanTheCreditAndLeaveTheRestToPlace()
        {
            var game = NewGame(DispatchProxy.Create<IDataService, QuizData>());
            var doors = new List<StandaloneGameAnswer> { new StandaloneGameAnswer { AnswerId = 1 }, new StandaloneGameAnswer { AnswerId = 2 }, new StandaloneGameAnswer { AnswerId = 3 } };
            game.SelectedQuiz = new StandaloneGameQuiz { AnswerLimit = 3, Answers = doors };
            game.ActiveGame = new StandaloneGame { AvailableCredit = 20000000 };
            game.AvailableCredit = 20000000;
            game.Status = StandaloneGameQuizStatus.Opened;
            var rests = new List<uint>();

            for (int i = 0; i < 4; i++)
            {
                game.DoorTappedCommand.Execute(doors[0]);
                rests.Add(game.AvailableCredit);
            }
            // With no credit left, a tap on another door places nothing on it.
            game.DoorTappedCommand.Execute(doors[1]);

            // Each tap places 6000000 while that much is left, giving 14000000, 8000000 and
            // 2000000. The fourth tap places only the last 2000000, so the door ends at 20000000
            // and the credit at 0.
            Assert.Equal(new uint[] { 14000000, 8000000, 2000000, 0 }, rests);
            Assert.Equal(new uint[] { 20000000, 0, 0 }, doors.Select(d => d.Credit));
        }
    }
}
