/*
 * Collects the text, media links and vote, clicker or quiz data of one content item, with derived
 * flags that decide how it is laid out.
 */
using System;
using SELDENOR.Mobile.Core.Models.SignalR;

namespace SELDENOR.Mobile.Core.Models
{
    public class SecondContent
    {
        public string Message { get; set; }
        public string PersonName { get; set; }
        public string WebViewUrl { get; set; }
        public string ImageUrl { get; set; }
        public string MediaUrl { get; set; }
        public VoteFrameData VoteData { get; set; }
        public ClickerFrameData ClickerData { get; set; }
        public QuizFrameData QuizData { get; set; }
        public int? AppRatingDelay { get; set; }

        /// <summary>
        /// Each Has check tests only for null, so an empty string still counts as present.
        /// </summary>
        public bool HasWebViewUrl { get { return this.WebViewUrl != null; } }
        public bool HasMediaUrl { get { return this.MediaUrl != null; } }
        public bool HasImageUrl { get { return this.ImageUrl != null; } }
        public bool HasVote { get { return this.VoteData != null; } }
        public bool HasMessage { get { return this.Message != null; } }
        /// <summary>
        /// True when there is no vote and either a web view URL is set or there is no message; for
        /// example, no vote, message "Hi" and no URL gives false, while dropping the message gives
        /// true.
        /// </summary>
        public bool IsFullPageContent { get { return !this.HasVote && (this.HasWebViewUrl || !HasMessage); } }

        public bool IsQuote { get; set; }
        public bool IsNotQuote { get { return !this.IsQuote; } }
        public FrameType Type { get; set; }

        public bool Shareable { get; set; }
        public string HashTag { get; set; }
    }
}
