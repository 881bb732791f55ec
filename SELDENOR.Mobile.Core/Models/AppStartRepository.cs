using System;
using System.Linq;

namespace SELDENOR.Mobile.Core.Models
{
    /// <summary>
    /// Holds the process-wide QA mode flag.
    /// </summary>
    public static class AppStartRepository
    {
        static AppStartRepository()
        {
            // The static constructor always starts QA mode off, because it runs with no URL.
            GetQAMode();
        }

        public const string QA_MODE_PROTOCOL = "tv2vote://QA";

        /// <summary>
        /// Indicates if QA mode is active.
        /// Can be activated by having a targetUrl containing our QA mode protocol.
        /// </summary>
        public static bool IsQAMode { get; set; }

        /// <summary>
        /// Overwrites the flag every time: a URL without the protocol turns QA mode off again.
        /// </summary>
        public static void SetQAMode(string targetUrl)
        {
            GetQAMode(targetUrl);
        }

        private static void GetQAMode(string targetUrl = null)
        {
            // A substring match that is case-sensitive, so the protocol may appear anywhere in the
            // URL.
            IsQAMode = !string.IsNullOrEmpty(targetUrl) && targetUrl.Contains(QA_MODE_PROTOCOL);
        }
    }
}
