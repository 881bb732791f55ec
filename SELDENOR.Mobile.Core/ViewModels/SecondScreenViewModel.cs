/*
 * Drives a second-screen page. It subscribes to secondary content pushed by the data service,
 * stores each received SecondContent, and fans it out into vote, clicker and quiz data that the
 * page binds to. Clicker taps are counted in settings and reported to an event hub in batches,
 * while two timers poll the clicker status and extrapolate a displayed total between polls. Quiz
 * frames pass through OnQuizStatusChanged, which obtains a SAS token and starts a one-second
 * countdown; on expiry or a manual stop the placed credits are sent to the event hub and
 * statistics are polled. Per-quiz and per-game state such as expirations, elapsed times, credits
 * and max success is kept in Settings, so it outlives individual frames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using SELDENOR.Mobile.Core.Extensions;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Utils;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using CommonServiceLocator;
using Newtonsoft.Json;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.Messages;
using SELDENOR.Mobile.Core.Models.Quiz;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Core.Services;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class SecondScreenViewModel : PollViewModel
    {
        /// <summary>
        /// Bounds in milliseconds for the random clicker status poll interval. Random.Next excludes
        /// the upper bound, so intervals fall in 3000–7999 ms, and a new one is drawn after each
        /// poll in GetClickerStatus.
        /// </summary>
        private const int _CLICKERSTATUSTIMERRNDMIN = 3000;
        private const int _CLICKERSTATUSTIMERRNDMAX = 8000;

        /// <summary>
        /// Bounds for the random quiz statistics poll interval, 3000–4999 ms, redrawn on every
        /// GetQuizStatistics call.
        /// </summary>
        private const int _QUIZSTATISTICSTIMERRNDMIN = 3000;
        private const int _QUIZSTATISTICSTIMERRNDMAX = 5000;

        private readonly IFileCache _fileCache;
        private readonly IShareService _shareService;
        private readonly SELDENOR.Mobile.Core.Interfaces.IVibrateService _vibrateService;
        private readonly MainViewModel _mainViewModel;

        /// <summary>
        /// SAS token for the current clicker, reused by ClickerClick until it reports IsExpired.
        /// </summary>
        private SASResult _clickerToken;
        /// <summary>
        /// Ticks every 250 ms to extrapolate ClickerSumClickCount from _clickerTendency between
        /// status polls.
        /// </summary>
        private readonly Timer _clickerSumTimer;
        private readonly Timer _clickerStatusTimer;
        /// <summary>
        /// Clicks per second taken from the last clicker status. When a poll fails it shrinks by a
        /// square root, and it is reset to 0 when the clicker id changes.
        /// </summary>
        private uint _clickerTendency;

        /// <summary>
        /// Token for the open quiz. Its Validity feeds ActiveQuizValidity and the countdown, and
        /// its SASToken is used to send the answers.
        /// </summary>
        private SASResult _quizToken;
        /// <summary>
        /// One-second countdown that runs only while a quiz is open with a token.
        /// </summary>
        private readonly Timer _quizStatusTimer;
        private readonly Timer _quizStatisticsTimer;

        private SecondContent _secondContent;
        private ClickerFrameData _clickerData;
        private QuizFrameData _quizData;
        private uint _clickerSumClickCount;
        private double _clickerGoalProgress;
        /// <summary>
        /// Built lazily by the QuizAnswers getter and then kept in sync in place. It is set to null
        /// when a quiz opens, so the next read rebuilds it from the stored answers.
        /// </summary>
        private ObservableCollection<Answer> _quizAnswers;
        /// <summary>
        /// Null means no credit is known. 0 is a real value, which is why
        /// HasAvailableQuizCreditValue and HasAvailableQuizCredit differ.
        /// </summary>
        private uint? _availableQuizCredit;
        private bool _isQuizStatisticsVisible;
        private IEnumerable<QuizResult> _quizStatistics;
        private bool _isVideoPlaying;

        private RelayCommand _shareContentCommand;
        private RelayCommand _clickerClickCommand;
        private RelayCommand _stopQuizTimerCommand;
        private RelayCommand _showQuizStatisticsCommand;
        private RelayCommand<Answer> _doorTappedCommand;

        public SecondScreenViewModel(ProgramViewModel programViewModel, ApplicationFunction function, IDataService dataService, IApplicationSettings settings, IDispatcher dispatcher, SELDENOR.Mobile.Core.Interfaces.IVibrateService vibrateService, IRatingService ratingService)
            : base(programViewModel, function, dataService, settings, dispatcher, ratingService)
        {
            // The content handler is attached here and detached only in Unsubscribe. The timers
            // below are switched on and off through the ClickerData and QuizData setters.
            DataService.SubscribeForSecondaryContent(ProgramViewModel.ProgramStartConfig.AppId);
            DataService.ContentReceived += _dataService_ContentReceived;

            _fileCache = ServiceLocator.Current.GetInstance<IFileCache>();
            // The service depends on the signed-in user's provider. When it is null,
            // IsShareEnabled is false and ShareContent returns at once.
            _shareService = ShareServiceFactory.Create(CurrentUser?.Provider);
            _mainViewModel = ServiceLocator.Current.GetInstance<MainViewModel>();

            _clickerSumTimer = new Timer { Interval = TimeSpan.FromMilliseconds(250) };
            _clickerSumTimer.Tick += OnClickerSumTimerTick;
            // Each timer draws its first interval from a new Random; for example, a draw of 5200
            // means one status poll every 5.2 s.
            _clickerStatusTimer = new Timer {Interval = TimeSpan.FromMilliseconds(new Random().Next(_CLICKERSTATUSTIMERRNDMIN, _CLICKERSTATUSTIMERRNDMAX)) };
            _clickerStatusTimer.Tick += (s, e) => GetClickerStatus();

            _quizStatusTimer = new Timer {Interval = TimeSpan.FromSeconds(1)};
            _quizStatusTimer.Tick += OnQuizStatusTimerTick;
            _quizStatisticsTimer = new Timer { Interval = TimeSpan.FromMilliseconds(new Random().Next(_QUIZSTATISTICSTIMERRNDMIN, _QUIZSTATISTICSTIMERRNDMAX)) };
            _quizStatisticsTimer.Tick += (s, e) => GetQuizStatistics(false);
            _vibrateService = vibrateService;
        }

        #region Properties
        /// <summary>
        /// The active second content to render.
        /// </summary>
        public SecondContent SecondContent
        {
            get
            {
                return _secondContent;
            }
            set
            {
                // Assigning content cascades: OnSecondContentChanged pushes vote, clicker and quiz
                // data into their own setters, which start or stop timers. Share availability is
                // raised afterwards because it depends on both the content and the vote.
                Set(ref _secondContent, value);
                OnSecondContentChanged();
                RaisePropertyChanged(() => IsShareEnabled);
            }
        }

        /// <summary>
        /// The active clicker data to render.
        /// </summary>
        public ClickerFrameData ClickerData
        {
            get
            {
                return _clickerData;
            }
            set
            {
                // A different clicker id, including a change from or to null, resets the
                // extrapolated total and the tendency. A refreshed frame for the same clicker
                // keeps the displayed total.
                if (_clickerData?.ClickerID != value?.ClickerID)
                {
                    // The chained assignment sets ClickerSumClickCount through its setter, raising
                    // a change, and also sets _clickerTendency to 0.
                    _clickerTendency = ClickerSumClickCount = 0;
                }
                Set(() => ClickerData, ref _clickerData, value);
                // Null data stops both clicker timers. Otherwise status polling is enabled and one
                // poll runs immediately instead of waiting for the first random interval.
                if (_clickerData == null)
                {
                    _clickerSumTimer.IsEnabled = false;
                    _clickerStatusTimer.IsEnabled = false;
                }
                else
                {
                    _clickerStatusTimer.IsEnabled = true;
                    GetClickerStatus();
                }
                RaisePropertyChanged(() => ClickerActualClickCount);
                RaisePropertyChanged(() => IsClickerGoalProgressVisible);
            }
        }

        /// <summary>
        /// The active quiz data to render.
        /// </summary>
        public QuizFrameData QuizData
        {
            get
            {
                return _quizData;
            }
            set
            {
                Set(() => QuizData, ref _quizData, value);

                // Every non-null assignment runs the status handling, even for the same quiz
                // again. Null only stops the quiz timers and leaves the stored settings untouched.
                if (_quizData != null)
                {
                    OnQuizStatusChanged(_quizData.QuizId, _quizData.GameId, _quizData.QuizStatus);
                }
                else
                {
                    _quizStatusTimer.IsEnabled = false;
                    _quizStatisticsTimer.IsEnabled = false;
                }

                RaisePropertyChanged(() => SuccessQuizRate);
                RaisePropertyChanged(() => HasQuizData);
            }
        }

        /// <summary>
        /// Determines whether new quiz data is available.
        /// </summary>
        public bool HasQuizData
        {
            get
            {
                return QuizData != null;
            }
        }

        /// <summary>
        /// The current success rate of the quiz session.
        /// </summary>
        public Tuple<uint?, uint?> SuccessQuizRate
        {
            get
            {
                // Item1 is the stored max success, or 0 when none is stored. Item2 is the current
                // quiz number, or null without a quiz.
                return new Tuple<uint?, uint?>(Settings.GetMaxSuccessQuiz()?.Item2 ?? default(uint), QuizData?.QuizNumber);
            }
        }

        /// <summary>
        /// The sum of clicker clicks by tendency without reporting to EventHub.
        /// </summary>
        public uint ClickerSumClickCount
        {
            get
            {
                return _clickerSumClickCount;
            }
            set
            {
                Set(() => ClickerSumClickCount, ref _clickerSumClickCount, value);
            }
        }

        /// <summary>
        /// The sum of clicker clicks.
        /// </summary>
        public uint ClickerActualClickCount
        {
            get
            {
                if (ClickerData == null)
                {
                    return 0;
                }
                return Settings.GetClickerClickCountById(ClickerData.ClickerID);
            }
            set
            {
                // The previous stored count is read only to feed the change notification. The
                // setter reads ClickerData.ClickerID, so it is assigned only while ClickerData is
                // set, as ClickerClick checks.
                var lastValue = Settings.GetClickerClickCountById(ClickerData.ClickerID);
                Settings.SetClickerClickCountById(ClickerData.ClickerID, value);
                Set(() => ClickerActualClickCount, ref lastValue, value);
            }
        }

        /// <summary>
        /// The value of clicker goal progress.
        /// </summary>
        public double ClickerGoalProgress
        {
            get
            {
                return _clickerGoalProgress;
            }
            set
            {
                Set(() => ClickerGoalProgress, ref _clickerGoalProgress, value);
            }
        }

        /// <summary>
        /// Determines whether the clicker goal is visible.
        /// </summary>
        public bool IsClickerGoalProgressVisible
        {
            get
            {
                // With no clicker data the lifted comparison with null yields false.
                return ClickerData?.Goal > 0;
            }
        }

        /// <summary>
        /// The validity time of the current status of quiz.
        /// </summary>
        public TimeSpan ActiveQuizValidity
        {
            get
            {
                // Checks run in order: no quiz gives zero, and no stored expiration
                // (DateTime.MinValue, written by ResetQuizStatus) gives zero. A quiz with a saved
                // elapsed time reports that time. Otherwise the token's remaining validity is
                // returned, clamped at zero.
                if (_quizData == null)
                {
                    return TimeSpan.Zero;
                }

                if (Settings.GetQuizExpirationById(_quizData.QuizId) == DateTime.MinValue)
                {
                    return TimeSpan.Zero;
                }

                if (QuizData!=null)
                {
                    // Once SendQuizAnswersToEventHubAsync has saved an elapsed time for this quiz,
                    // the property reports that elapsed time, for example 12 s used, instead of a
                    // countdown.
                    if (Settings.GetClosedQuizElapsedTimeById(QuizData.QuizId)!=null)
                    {
                        var elapsedTime = Settings.GetClosedQuizElapsedTimeById(QuizData.QuizId);
                        if (elapsedTime!=null)
                        {
                            return (TimeSpan)elapsedTime;
                        }
                    }
                }

                if (_quizToken == null || _quizToken.Validity.TotalMilliseconds <= 0)
                {
                    return TimeSpan.Zero;
                }

                return _quizToken.Validity;
            }
        }

        /// <summary>
        /// The spent time on active game.
        /// </summary>
        public TimeSpan ActiveGameTime
        {
            get
            {
                if (QuizData == null)
                {
                    return TimeSpan.Zero;
                }

                return Settings.GetGameTimeById(QuizData.GameId);
            }
        }

        /// <summary>
        /// The answers of a quiz.
        /// </summary>
        public ObservableCollection<Answer> QuizAnswers
        {
            get
            {
                // The stored answers are read on every access, but the collection is created only
                // on the first non-null read and then reused. It returns null when there is no
                // quiz or nothing is stored, without dropping the cache.
                IEnumerable<Answer> quizAnswers = QuizData != null ? DataService.GetQuizAnswersById(QuizData.QuizId) : null;
                return quizAnswers == null
                    ? null
                    : _quizAnswers ?? (_quizAnswers = new ObservableCollection<Answer>(quizAnswers));
            }
        }

        /// <summary>
        /// The available quiz credit.
        /// </summary>
        public uint? AvailableQuizCredit
        {
            get
            {
                return _availableQuizCredit;
            }
            set
            {
                Set(() => AvailableQuizCredit, ref _availableQuizCredit, value);
                // ActiveGameTime and both credit flags are re-read by bindings whenever the credit
                // changes.
                RaisePropertyChanged(() => ActiveGameTime);
                RaisePropertyChanged(() => HasAvailableQuizCreditValue);
                RaisePropertyChanged(() => HasAvailableQuizCredit);
            }
        }

        /// <summary>
        /// Determines whether the available quiz credit is set.
        /// </summary>
        public bool HasAvailableQuizCreditValue
        {
            get
            {
                return AvailableQuizCredit != null;
            }
        }

        /// <summary>
        /// Determines whether the available quiz credit is set and greater then zero.
        /// </summary>
        public bool HasAvailableQuizCredit
        {
            get
            {
                // The lifted comparison makes null credit count as no credit.
                return AvailableQuizCredit > 0;
            }
        }

        /// <summary>
        /// Determines whether the current quiz session is stopped.
        /// </summary>
        public bool IsQuizStopped
        {
            get
            {
                if (QuizData == null)
                {
                    return false;
                }
                bool? active = Settings.IsQuizActive(QuizData.QuizId);
                // A quiz counts as stopped only when settings hold an explicit false; an unknown
                // quiz (null) is not stopped.
                return active.HasValue && !active.Value;
            }
        }

        /// <summary>
        /// Determines whether the quiz statistics panel is visible.
        /// </summary>
        public bool IsQuizStatisticsVisible
        {
            get
            {
                return _isQuizStatisticsVisible;
            }
            set
            {
                Set(() => IsQuizStatisticsVisible, ref _isQuizStatisticsVisible, value);
            }
        }

        /// <summary>
        /// Determines whether the quiz statistics panel is enabled.
        /// </summary>
        public bool IsQuizStatisticsEnabled
        {
            get
            {
                // This value also decides whether GetQuizStatistics leaves its polling timer
                // enabled.
                return IsQuizStatisticsVisible || IsQuizStopped;
            }
        }

        /// <summary>
        /// Indicates wether the answer limit exceed or not.
        /// </summary>
        public bool IsAnswerLimit { get; set; }

        /// <summary>
        /// Holds result statistic percent values of the latest quiz.
        /// </summary>
        public IEnumerable<QuizResult> QuizStatistics
        {
            get
            {
                return _quizStatistics;
            }
            set
            {
                Set(() => QuizStatistics, ref _quizStatistics, value);
            }
        }

        public bool IsVideoPlaying
        {
            get
            {
                return _isVideoPlaying;
            }
            set
            {
                Set(() => IsVideoPlaying, ref _isVideoPlaying, value);
            }
        }

        /// <summary>
        /// Determines if the share is enabled for content.
        /// </summary>
        public bool IsShareEnabled
        {
            get
            {
                if (_shareService == null)
                {
                    return false;
                }
                // For yes/no votes, sharing waits until the vote succeeded. Other vote types, or
                // no vote, do not block sharing.
                bool hasSuccessfullyVote = VoteData == null || !VoteData.IsYesNoAnswer || IsVoteSuccess;
                return (SecondContent != null && SecondContent.Shareable) && hasSuccessfullyVote;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// The share content command.
        /// </summary>
        public RelayCommand ShareContentCommand
        {
            get
            {
                return _shareContentCommand ?? (_shareContentCommand = new RelayCommand(ShareContent, () => IsShareEnabled));
            }
        }

        /// <summary>
        /// The clicker click command.
        /// </summary>
        public RelayCommand ClickerClickCommand
        {
            get
            {
                return _clickerClickCommand ?? (_clickerClickCommand = new RelayCommand(ClickerClick, () => (ClickerData != null) && ClickerData.IsClickerEnabled));
            }
        }

        /// <summary>
        /// The stop quiz timer command.
        /// </summary>
        public RelayCommand StopQuizTimerCommand
        {
            get
            {
                // The answers are sent first, marked as manually stopped; that send stops the
                // countdown and saves the elapsed time. Statistics polling then starts, and the
                // quiz is marked inactive so that IsQuizStopped turns true.
                return _stopQuizTimerCommand ?? (_stopQuizTimerCommand = new RelayCommand(async () =>
                {
                    IsRunning = true;
                    await SendQuizAnswersToEventHubAsync(true);
                    GetQuizStatistics(true);
                    Settings.SetActiveQuiz(QuizData.QuizId, false);
                    RaisePropertyChanged(() => IsQuizStatisticsEnabled);
                    IsRunning = false;
                }, () => !IsQuizStopped && ActiveQuizValidity != TimeSpan.Zero));
            }
        }

        /// <summary>
        /// The show quiz statistics command.
        /// </summary>
        public RelayCommand ShowQuizStatisticsCommand
        {
            get
            {
                // The panel is made visible first, so IsQuizStatisticsEnabled is already true when
                // GetQuizStatistics decides whether to keep its timer on.
                return _showQuizStatisticsCommand ?? (_showQuizStatisticsCommand = new RelayCommand(() =>
                {
                    IsQuizStatisticsVisible = true;
                    GetQuizStatistics(true);
                    RaisePropertyChanged(() => IsQuizStatisticsEnabled);
                    RaisePropertyChanged(() => QuizData);
                }));
            }
        }

        /// <summary>
        /// The indicates the user's choice command.
        /// </summary>
        public RelayCommand<Answer> DoorTappedCommand
        {
            get
            {
                return _doorTappedCommand ?? (_doorTappedCommand = new RelayCommand<Answer>(
                    answerData =>
                    {
                        // Each tap adds a stake to the tapped door. The stake is floor(ceil(credit
                        // / AnswerLimit) / AnswerMinCredit) * AnswerMinCredit. With credit 100,
                        // limit 3 and minimum 10: 100/3 = 33.33, ceiling 34, 34/10 = 3.4, floor 3,
                        // times 10 gives 30.
                        if (answerData != null && QuizData != null)
                        {
                            if (AvailableQuizCredit.HasValue)
                            {
                                // When IsAnswerLimit is set, a door without a stake cannot get
                                // one, but doors already staked can still be raised.
                                if (answerData.Credit == 0 && IsAnswerLimit)
                                {
                                    return;
                                }

                                decimal actualCredit =
                                    Math.Floor(Math.Ceiling((decimal) AvailableQuizCredit.Value/QuizData.AnswerLimit)/
                                    QuizData.AnswerMinCredit)*
                                    QuizData.AnswerMinCredit;
                                // A stake above the frame's remaining credit, or one that rounds
                                // to 0, falls back to the frame's AvailableCredit; when that is
                                // null the stake is unchanged.
                                if (actualCredit > QuizData.AvailableCredit || actualCredit == 0)
                                {
                                    actualCredit = QuizData.AvailableCredit ?? actualCredit;
                                }
                                // The stake is added only if the frame has positive credit
                                // covering it; otherwise the door's credit is reset to 0. With
                                // AvailableCredit 20 and a computed 30, the fallback gives 20,
                                // which is added. With AvailableCredit 0 the door is cleared.
                                answerData.Credit = (QuizData.AvailableCredit > 0 &&
                                                     actualCredit <= QuizData.AvailableCredit)
                                    ? answerData.Credit + (uint) actualCredit
                                    : 0;
                            }
                        }
                    },
                    answerData => QuizData?.QuizStatus == QuizStatus.QuizOpen));
            }
        }
        #endregion

        /// <summary>
        /// Content is the same object as e.Content, so rewriting WebViewUrl with the stored vote
        /// answer ids before assignment affects what SecondContent exposes. Vote results are then
        /// loaded, the video flag is cleared, and a rating frame may follow.
        /// </summary>
        protected async void _dataService_ContentReceived(object sender, ContentReceivedEventArgs e)
        {
            SecondContent content = e.Content;
            if (!String.IsNullOrWhiteSpace(e.Content.WebViewUrl))
            {
                e.Content.WebViewUrl =
                    UrlUtils.ReplaceAnswerIdInUrl(e.Content.WebViewUrl, Settings.GetAppVotesById);
            }
            SecondContent = content;
            await GetResultsForVote(content?.VoteData, true);
            IsVideoPlaying = false;
            await ShowRatingContentAsync();
        }

        private void OnSecondContentChanged()
        {
            // Vote and clicker data follow the content even when it is null. QuizData is replaced
            // only when content exists, so null content leaves the quiz state and its timers as
            // they were.
            VoteData = _secondContent?.VoteData;
            ClickerData = _secondContent?.ClickerData;
            if (_secondContent != null)
            {
                QuizData = _secondContent.QuizData;
            }
            if (SecondContent != null)
            {
                MobileAnalytics.TrackScreen("SecondScreenPage", ProgramViewModel.App.AppID, ApplicationFunction.ApplicationFunctionId);
                MobileAnalytics.TrackEvent("UX", "SecondContentChanged", $"Típus: {SecondContent.Type}");
            }

            // A vote alarm and a clicker alarm each vibrate for 1000 ms, so both together vibrate
            // twice.
            if (VoteData != null && VoteData.IsVoteAlarm)
            {
                _vibrateService.Vibrate(1000);
            }

            if (ClickerData != null && ClickerData.ClickerStatus == Models.SignalR.ClickerStatus.ClickerAlarm)
            {
                _vibrateService.Vibrate(1000);
            }
        }

        private async void ShareContent()
        {
            if (SecondContent == null || _shareService == null)
            {
                return;
            }

            // Vote frames share the question picture and all other frames share the content image.
            // The URL is adapted to the device idiom and the bytes are read through the file
            // cache.
            string url = UrlUtils.CreateDeviceIdiomSpecificUrl(SecondContent.Type == FrameType.Vote ? VoteData?.Question.PictureURL : SecondContent.ImageUrl);

            byte[] image = await _fileCache.GetFileAsync(url);
            _shareService.SharePhoto(image, SecondContent?.HashTag);
            MobileAnalytics.TrackEvent("UX", "ShareClicked", "AppEvent");
        }

        private async void ClickerClick()
        {
            if (ClickerData == null)
            {
                return;
            }

            // The count is incremented and saved in settings before any reporting, so a tap is
            // counted even if the report fails.
            ClickerActualClickCount++;

            try
            {
                // Only every ReportThreshold-th total tap is reported, and the message carries the
                // cumulative count; with a threshold of 10, reports go out at 10, 20 and 30.
                if ((ClickerActualClickCount%ClickerData.ReportThreshold) == 0)
                {
                    string jsonData;
                    if ((_clickerToken == null) || _clickerToken.IsExpired)
                    {
                        _clickerToken = await DataService.GetSASTokenAsync(ClickerData.ClickerID.ToString(), SASTokenType.Clicker);
                    }
                    jsonData = JsonConvert.SerializeObject(new {ClickerResult = ClickerActualClickCount});
                    await DataService.SendMessageToEventHubAsync(_clickerToken.SASToken, jsonData);
                }
            }
            catch (Exception ex)
            {
                // Reporting errors are tracked and dropped, so the next threshold crossing simply
                // tries again with a fresh total.
                MobileAnalytics.TrackException(ex.Message);
            }
        }

        private void OnClickerSumTimerTick(object sender, EventArgs e)
        {
            // Each tick adds the tendency times 0.25 s, truncated. A tendency of 10 adds 2 (from
            // 2.5), and a tendency of 3 adds nothing.
            ClickerSumClickCount += (uint) (_clickerTendency*_clickerSumTimer.Interval.TotalSeconds);
        }

        private async void GetClickerStatus()
        {
            try
            {
                if (ClickerData == null)
                {
                    return;
                }
                Models.ClickerStatus clicker = await DataService.GetClickerStatusAsync(ClickerData.ClickerID);
                if (clicker.Tendency != 0)
                {
                    _clickerTendency = clicker.Tendency;
                    _clickerSumTimer.Start();
                }
                else
                {
                    _clickerSumTimer.Stop();
                }
                // The local total is replaced with the server count when it is behind it or more
                // than 1% ahead. With a server count of 1000, a local 1008 is kept and a local
                // 1011 is reset to 1000.
                if (clicker.ClickCount > ClickerSumClickCount || (clicker.ClickCount*1.01) < ClickerSumClickCount)
                {
                    ClickerSumClickCount = clicker.ClickCount;
                }
                if (ClickerData.Goal > 0)
                {
                    // Progress is a percentage and can pass 100 once the total exceeds the goal.
                    ClickerGoalProgress = ((double) ClickerSumClickCount/ClickerData.Goal)*100;
                }
            }
            catch (Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex);
                // After a failed poll the extrapolation slows: a tendency of 100 becomes 10, then
                // 3, then 1. At 1 or less it is zeroed and the sum timer stops.
                if (_clickerTendency > 1)
                {
                    _clickerTendency = (uint)Math.Sqrt(_clickerTendency);
                }
                else
                {
                    _clickerTendency = 0;
                    _clickerSumTimer.Stop();
                }
            }
            // A new interval is drawn after each completed or failed poll. The early return for
            // missing clicker data skips this step.
            _clickerStatusTimer.Interval = TimeSpan.FromMilliseconds(new Random().Next(_CLICKERSTATUSTIMERRNDMIN, _CLICKERSTATUSTIMERRNDMAX));
        }

        public void Unsubscribe()
        {
            // Stays subscribed while a video plays or rating mode is active. Otherwise the handler
            // is detached and the subscription dropped on a thread-pool task.
            if (IsVideoPlaying || IsInRatingMode)
            {
                return;
            }
            Task.Run(() =>
            {
                DataService.ContentReceived -= _dataService_ContentReceived;
                DataService.UnsubscribeFromSecondaryContent();
            });
        }

        public void LoadContent()
        {
            // Requests the current secondary content; the result comes back through
            // ContentReceived.
            DataService.GetSignalRSecondaryContent(ProgramViewModel.App.AppID);
        }

        /// <summary>
        /// A sent vote can unblock sharing for yes/no votes, and a successful vote may trigger the
        /// rating frame.
        /// </summary>
        protected override async void OnVoteSendCompleted()
        {
            base.OnVoteSendCompleted();
            RaisePropertyChanged(() => IsShareEnabled);
            await ShowRatingContentAsync();
        }

        /// <summary>
        /// After a rating is sent, content is reloaded so the rating frame is replaced by the
        /// current content.
        /// </summary>
        protected override void SendRating(string action)
        {
            base.SendRating(action);
            LoadContent();
        }

        private async Task ShowRatingContentAsync()
        {
            // The rating frame appears only after a successful vote, when the content defines
            // AppRatingDelay, and when the last rating is at least the threshold in days old (30
            // without main settings). Rated 20 days ago with a threshold of 30, nothing happens.
            // After the delay, the rating frame replaces the content, which clears vote and
            // clicker data.
            DateTime? lastVote = Settings.RatingDate;
            var threshold = _mainViewModel?.AppSettings?.AppRatingThresholdDays ?? 30;
            if (IsVoteSuccess && SecondContent.AppRatingDelay != null && (
                (!lastVote.HasValue || (DateTime.Today - lastVote.Value).TotalDays >= threshold)))
            {
                await Task.Delay(Convert.ToInt32(TimeSpan.FromSeconds(SecondContent.AppRatingDelay.Value).TotalMilliseconds));
                SecondContent = new SecondContent
                {
                    Type = FrameType.Rating
                };
            }
        }

        private async void OnQuizStatusChanged(uint quizId, uint gameId, QuizStatus status)
        {
            // Statistics polling stops on every status change and restarts only through
            // GetQuizStatistics(true).
            _quizStatisticsTimer.Stop();

            // Stored max success and credit belonging to another game are cleared, so per-game
            // values never carry over between games.
            Tuple<uint, uint> maxSuccess = Settings?.GetMaxSuccessQuiz();
            if (maxSuccess != null && maxSuccess.Item1 != gameId)
            {
                Settings.SetMaxSuccessQuizByGame(null, 0);
            }

            Tuple<uint, uint> availableCredit = Settings?.GetAvailableCredit();
            if (availableCredit != null && availableCredit.Item1 != gameId)
            {
                Settings.SetAvailableCreditByGame(null, 0);
                AvailableQuizCredit =null;
            }

            // With credit known to be 0 and no max success captured above, the game's max success
            // is stored as QuizNumber - 2, floored at 0; quiz number 5 stores 3. The check uses
            // the value captured before any clearing, so it is skipped on the call that cleared
            // another game's entry.
            if (AvailableQuizCredit == 0 && maxSuccess == null && QuizData?.QuizNumber != null)
            {
                var max = ((int) QuizData?.QuizNumber - 2);
                Settings?.SetMaxSuccessQuizByGame(gameId, (uint) (max >= 0 ? max : 0));
            }


            switch (status)
            {
                // A closed quiz clears the active quiz stored in settings.
                case QuizStatus.QuizClosed:
                    {
                        if (Settings != null)
                        {
                            Settings.SetActiveQuiz(null, true);
                        }
                    }
                    break;
                // Results are applied only when the answer collection was already built. The wrong
                // answer ids are stored with the current stakes, and then the collection is
                // synced.
                case QuizStatus.Result:
                    if (_quizAnswers != null)
                    {
                        if (QuizData != null)
                        {
                            DataService.AddOrUpdateQuizAnswersById(quizId, _quizAnswers, QuizData.WrongAnswerIds);
                        }
                        UpdateQuizAnswers();
                        // Stakes on wrong doors are lost (UpdateQuizAnswers only marks them).
                        Settings?.SetAvailableCreditByGame(gameId, (uint) QuizAnswers.Where(x => !x.IsWrongAnswer).Sum(x => x.Credit));
                    }
                    break;
                // Waiting stores the frame's answers and syncs the collection. Credit is fetched
                // only when the frame carries a question message.
                case QuizStatus.WaitingForQuiz:
                {

                    if (QuizData != null)
                    {
                        DataService.AddOrUpdateQuizAnswersById(quizId, QuizData.Answers);
                    }
                    UpdateQuizAnswers();
                    if (!string.IsNullOrEmpty(QuizData?.Question?.Message))
                    {
                        GetAndSaveAvailableCredit(quizId, gameId);
                    }
                }
                    break;
                case QuizStatus.QuizOpen:
                {
                    // Credit is fetched only when none is stored. The fetch is not awaited, so the
                    // reads below can still see the older value until it finishes.
                    if (Settings?.GetAvailableCredit() == null)
                    {
                        GetAndSaveAvailableCredit(quizId, gameId);
                    }

                    // A reopened frame for a quiz the user already stopped shows the stored credit
                    // and polls statistics, without taking a new token or restarting the
                    // countdown.
                    if (IsQuizStopped)
                    {
                        AvailableQuizCredit = Settings?.GetAvailableCredit()?.Item2;
                        GetQuizStatistics(true);
                        IsRunning = false;
                        break;
                    }

                    // The token is reused unless it is missing, expired or issued for another
                    // quiz; a token without a quiz id counts as matching.
                    uint? quizTokenQuizId = _quizToken?.GetQuizId();
                    if (_quizToken == null || _quizToken.IsExpired ||
                        (quizTokenQuizId.HasValue && quizTokenQuizId != quizId))
                    {
                        _quizToken = await DataService.GetSASTokenAsync(quizId.ToString(), SASTokenType.Quiz, null, gameId);
                    }

                    // With a token, the device vibrates, the countdown starts, the expiration and
                    // active quiz are stored, and the frame's answers are saved. The cached
                    // collection is dropped so QuizAnswers rebuilds from those answers.
                    if (_quizToken != null)
                    {
                        _vibrateService.Vibrate(1000);
                        _quizStatusTimer.Start();
                        if (Settings != null)
                        {
                            Settings.SetQuizExpirationById(quizId, _quizToken.Expiration);
                            Settings.SetActiveQuiz(quizId, true);
                        }

                        if (QuizData != null)
                        {
                            DataService.AddOrUpdateQuizAnswersById(quizId, QuizData.Answers);
                        }
                        _quizAnswers = null;
                    }
                    else
                    {
                        // Without a token the stored expiration is cleared, so ActiveQuizValidity
                        // reads zero.
                        ResetQuizStatus();
                    }
                }
                    break;
            }

            if (Settings != null)
            {
                // Credit is reloaded from settings for every status and becomes null when none is
                // stored. A pending GetAndSaveAvailableCredit overwrites it when it finishes.
                AvailableQuizCredit = Settings.GetAvailableCredit()?.Item2;
            }

            // The statistics panel is hidden for every status except open.
            if (IsQuizStatisticsVisible && status != QuizStatus.QuizOpen)
            {
                IsQuizStatisticsVisible = false;
            }
            // The quiz answers, validity and statistics-enabled properties are raised for every
            // status, so bindings re-read them even when only settings changed.
            RaisePropertyChanged(() => QuizAnswers);
            RaisePropertyChanged(() => ActiveQuizValidity);
            RaisePropertyChanged(() => IsQuizStatisticsEnabled);
        }

        /// <summary>
        /// Syncs the bound collection in place so views keep the same instance. Answers missing
        /// from the stored list are removed using Answer's own equality, stored answers unknown by
        /// AnswerID are added, and existing ones take only IsWrongAnswer, keeping their tapped
        /// credit.
        /// </summary>
        private void UpdateQuizAnswers()
        {
            if (QuizData == null || QuizAnswers == null)
            {
                return;
            }

            IEnumerable<Answer> storedQuizAnswers = DataService.GetQuizAnswersById(QuizData.QuizId);
            IList<Answer> newQuizAnswers =
                storedQuizAnswers as IList<Answer> ??
                storedQuizAnswers.ToList();

            foreach (Answer quizAnswer in QuizAnswers.Except(newQuizAnswers).ToList())
            {
                QuizAnswers.Remove(quizAnswer);
            }

            foreach (Answer quizAnswer in newQuizAnswers)
            {
                Answer existingAnswer =
                    QuizAnswers.FirstOrDefault(x => x.AnswerID == quizAnswer.AnswerID);
                if (existingAnswer == null)
                {
                    QuizAnswers.Add(quizAnswer);
                }
                else
                {
                    existingAnswer.IsWrongAnswer = quizAnswer.IsWrongAnswer;
                }
            }
        }

        /// <summary>
        /// Reads the credit for the game and quiz from the server, stores it per game and exposes
        /// it. Callers do not await it.
        /// </summary>
        private async void GetAndSaveAvailableCredit(uint quizId, uint gameId)
        {
            uint availableCredit = await DataService.GetQuizStatusAsync(gameId, quizId);
            Settings.SetAvailableCreditByGame(gameId, availableCredit);
            AvailableQuizCredit = availableCredit;
        }

        /// <summary>
        /// Each tick refreshes the countdown. At zero, or when the frame says closed, the answers
        /// are sent as not manually stopped; the send stops this timer, so it happens once.
        /// </summary>
        private async void OnQuizStatusTimerTick(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ActiveQuizValidity);
            if (ActiveQuizValidity == TimeSpan.Zero || QuizData.QuizStatus == QuizStatus.QuizClosed)
            {
                StopQuizTimerCommand.RaiseCanExecuteChanged();
                await SendQuizAnswersToEventHubAsync(false);
            }
            else if (ActiveQuizValidity == TimeSpan.FromSeconds(5))
            {
                _vibrateService.Vibrate(500);
            }
        }

        private async Task SendQuizAnswersToEventHubAsync(bool manuallyStopped)
        {
            try
            {
                // Stopping the countdown first keeps a later tick from sending the answers a
                // second time.
                _quizStatusTimer.Stop();

                // Elapsed time is the stored validity for the quiz minus the validity left, and the
                // same value is added to the game total. The elapsed time is saved before the
                // answers are built, so the Time field below already reads the saved value through
                // ActiveQuizValidity.
                var elapsedTime = Settings.GetQuizValidityById(QuizData.QuizId) - ActiveQuizValidity;
                Settings.SetClosedQuizElapsedTimeById(QuizData.QuizId, elapsedTime);
                Settings.AddOrUpdateGameTime(QuizData.GameId, elapsedTime);
                var answersToSend = JsonConvert.SerializeObject(new QuizUserAnswer
                {
                    QuizUserData = QuizAnswers.Select(x => new QuizUserAnswerItem(x.AnswerID, x.Credit)).ToList(),
                    Time = ActiveQuizValidity.ToString("c"),
                    ManuallyStopped = manuallyStopped
                });

                // The stored answers are updated only when the event hub accepts the message.
                var sendResult = await DataService.SendMessageToEventHubAsync(_quizToken.SASToken, answersToSend);

                if (sendResult)
                {
                    DataService.AddOrUpdateQuizAnswersById(QuizData.QuizId, QuizAnswers);
                }

                if (AvailableQuizCredit != null)
                {
                    if (QuizData.AvailableCredit != null)
                    {
                        // The credit not placed on a door is taken off the game's credit, which
                        // keeps the stakes sent above.
                        Settings.SetAvailableCreditByGame(QuizData.GameId, (uint) QuizAnswers.Sum(x => x.Credit));
                    }
                }
            }
            catch (Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex);
            }
        }

        /// <summary>
        /// DateTime.MinValue acts as the "no expiration" marker that ActiveQuizValidity checks for.
        /// </summary>
        private void ResetQuizStatus()
        {
            _quizStatusTimer.Stop();
            if (_quizData != null)
            {
                Settings.SetQuizExpirationById(_quizData.QuizId, DateTime.MinValue);
            }
        }

        /// <summary>
        /// The interval is redrawn on every call. The timer is disabled during the request so ticks
        /// do not overlap. A null result keeps the previous statistics, and zero percentages are
        /// dropped.
        /// </summary>
        private async void GetQuizStatistics(bool startTimer = false)
        {
            try
            {
                if (QuizData == null)
                {
                    return;
                }

                if (startTimer)
                {
                    _quizStatisticsTimer.Start();
                }
                _quizStatisticsTimer.Interval =
                    TimeSpan.FromMilliseconds(new Random().Next(_QUIZSTATISTICSTIMERRNDMIN,
                        _QUIZSTATISTICSTIMERRNDMAX));

                _quizStatisticsTimer.IsEnabled = false;
                IEnumerable<QuizResult> quizStatistics =
                    await DataService.GetQuizStatisticsAsync(QuizData.GameId, QuizData.QuizId);
                QuizStatistics = quizStatistics?.Where(x => x.PercentValue != 0).ToList() ?? QuizStatistics;
                // Polling continues only while the panel is visible or the quiz is stopped, so it
                // ends by itself otherwise.
                _quizStatisticsTimer.IsEnabled = IsQuizStatisticsEnabled;
            }
            catch (Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex);
            }
        }

        public override async void OnStart()
        {
            // Without connectivity only the message is shown, and no content is loaded.
            if (!ConnectivityService.IsConnected)
            {
                await ShowNoInternetMessage();
            }
            else
            {
                // Idle detection is disabled before loading, and rating mode is left so
                // Unsubscribe is no longer held back by it.
                Messenger.Default.Send(new IdleDetectionModeChangedMessage {IsEnabled = false});
                LoadContent();
                IsInRatingMode = false;
            }

            // The screen view is tracked whether or not the device is connected.
            MobileAnalytics.TrackScreen("SecondScreenPage");
        }
    }    
}
