namespace SELDENOR.Mobile.Core.Models
{
    public enum DeviceIdiom { Unknown, Phone, Tablet, Desktop, Unsopported }

    public enum DevicePlatform { Unknown, iOS, Android, WinPhone, Windows }

    public enum SASTokenType { CheckIn, Vote, Comment, Clicker, Quiz }

    public enum SettingsType { IMPRESSZUM, ASZF, PUSH, ABOUT }

    public enum StandaloneGameQuizStatus { Waiting, Choice, Opened, Closed, Summary, Results }

    /// <summary>
    /// Reads the answers stored for a vote.
    /// </summary>
    public delegate uint[] GetAnswerIdForVote(uint voteId);
}

namespace SELDENOR.Mobile.Core.Models.Config
{
    /// <summary>
    /// Gallery and list element kinds; the names are the wire strings.
    /// </summary>
    public enum ElementType { image, webview, video, browser, appfunction, hierarchical, videodetails }
}

namespace SELDENOR.Mobile.Core.Models.Gallery
{
    /// <summary>
    /// Function kinds; FunctionID holds the name. 0 is dropped from the gallery.
    /// </summary>
    public enum AppFunctionId { UNKNOWN, AUDIO, COMMENT, POLL, SECONDSCREEN, HIERARCHICAL, STANDALONEQUIZ, WEBVIEW }
}

namespace SELDENOR.Mobile.Core.Models.Hierarchical
{
    public enum LayoutType { Default, FullWidthImage, FullWidthImageCard }
}

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    /// <summary>
    /// Frame "t" codes. The template names used by the UI are the same codes under other names.
    /// </summary>
    public enum FrameType
    {
        Standard = 1, Message = 2, Quote = 3, FullPageImage = 4, Video = 5, Vote = 6, WebView = 7, Clicker = 8, Quiz = 9, Rating = 10,
        VoteText = Standard, VoteVideo = Quote, VoteImage = FullPageImage, YoutubeVideo = Video, PollVote = Vote, Web = WebView
    }

    public enum VoteStatus { None, CheckInOpen, CheckInAlarm, WaitingForVote, VoteOpen, VoteAlarm, VoteClosed, WaitingForResult, Result }

    public enum VoteType { Single, Repeatable, Broadcast }

    public enum AnswerType { SimpleSelect, MultiSelect, YesNo, Score, ScoreButtons, SimpleScroll, DoubleScroll }

    public enum ShowResultType { None, AfterVote }

    public enum WebViewType { Standard }

    public enum QuizStatus { WaitingForQuiz, QuizOpen, QuizClosed, Result, Closed = QuizClosed }

    public enum ClickerStatus { ClickerClosed, ClickerOpen, ClickerAlarm }
}
