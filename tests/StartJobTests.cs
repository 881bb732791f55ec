/*
 * Checks the app's start: the interstitial ad page must stay up for its two-second TTL before the
 * gallery home appears, the first page printed must be the splash activity, and the start config
 * must be fetched.
 */
using System;
using Xunit;

namespace SELDENOR.Mobile.Tests
{
    [Collection("App")]
    public class StartJobTests
    {
        private readonly BackendFixture _backend;

        public StartJobTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public void StartShowsTheInterstitialAdThenTheGalleryHome()
        {
            using var app = new AppSession(_backend);

            app.WaitFor("https://cdn.example/web/ad.html");
            // Timing starts once the ad is printed; the gallery must appear more than 1.5 s later.
            var adShown = System.Diagnostics.Stopwatch.StartNew();
            var gallery = app.WaitFor("GalleryPage");
            Assert.True(adShown.Elapsed.TotalSeconds > 1.5, "the ad stays for its TTL of 2 s");
            // The first page marker in the whole output must be the splash activity.
            Assert.StartsWith("=== SplashActivity", app.Output.Substring(app.Output.IndexOf("=== ", StringComparison.Ordinal)));

            Assert.Contains("Esti Show", gallery);
            Assert.Contains("show1-thumb_m.png", gallery);
            _backend.WaitForRequest("config-", "/tv2live/startconfig");
        }
    }
}
