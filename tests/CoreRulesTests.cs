/*
 * Checks three Core helpers directly, without the app: answer-id packing, retry and back-off
 * timing, and file cache expiry.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Utils;
using Xunit;

namespace SELDENOR.Mobile.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void DoubleScrollAnswerPacksBothIdsIntoOneValue()
        {
            var value = ScrollAnswerUtils.CreateValue(5, 300);

            // The packed value is pinned exactly, and both ids must come back out of it unchanged.
            Assert.Equal(11269u, value);
            Assert.Equal(5u, ScrollAnswerUtils.GetAnswerId1FromValue(value));
            Assert.Equal(300u, ScrollAnswerUtils.GetAnswerId2FromValue(value));
        }

        [Fact]
        public async Task RetriesAllowASingleAttemptAndBackOffExponentially()
        {
            // Zero retries still runs the action once and returns its result.
            Assert.Equal(7, await AsyncTaskUtil.RetryActionAsync(() => Task.FromResult(7), 0));

            // The delay before the eighth attempt of an event hub send, with its settings.
            double delay = 0;
            for (int failures = 0; failures < 7; failures++)
            {
                // Each call takes the previous delay as input. Only the range of the seventh
                // result is checked, because the delay is randomized.
                delay = AsyncTaskUtil.GetRandomizedExponentialTimeoutMsec(delay, 500, 1.2, 0.35);
            }
            Assert.InRange(delay, 1000, 60000);
        }

        [Fact]
        public async Task FileCacheKeepsFilesUntilTheyExpire()
        {
            // Gives this test's cache files a fresh data directory.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            var earlierRun = new FileCache();
            await earlierRun.Initialize();
            await earlierRun.SaveFileAsync("https://cdn.example/a.png", new byte[] { 1, 2 }, 3600);
            // A lifetime of -120 seconds stores b.png already expired.
            await earlierRun.SaveFileAsync("https://cdn.example/b.png", new byte[] { 3 }, -120);

            // A second instance stands for a later run, so the expiry must be read back from what
            // the first instance saved.
            var cache = new FileCache();
            await cache.Initialize();

            Assert.Equal(new byte[] { 1, 2 }, await cache.GetFileAsync("https://cdn.example/a.png"));
            Assert.Null(await cache.GetFileAsync("https://cdn.example/b.png"));
        }
    }
}
