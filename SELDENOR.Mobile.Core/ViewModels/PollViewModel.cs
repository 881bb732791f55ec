using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    /// <summary>
    /// Provides a viewmodel for the Poll module.
    /// </summary>
    public class PollViewModel : BaseViewModel, IApplicationFunctionViewModel
    {
        #region Inner objects

        /// <summary>
        /// Type for sending message with check in.
        /// </summary>
        private class CheckInMessage<TKey, TValue>
        {
            /// <summary>
            /// Gets or sets the bn identifier.
            /// </summary>
            /// <value>
            /// The bn identifier.
            /// </value>
            [JsonProperty(PropertyName = "bn")]
            public TKey UserId { get; set; }

            /// <summary>
            /// Gets or sets the bi identifier.
            /// </summary>
            /// <value>
            /// The bi identifier.
            /// </value>
            [JsonProperty(PropertyName = "bi")]
            public TValue VoteId { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="PollViewModel.CheckInMessage{TKey, TValue}"/> class.
            /// </summary>
            /// <param name="userId">The user identifier.</param>
            /// <param name="voteId">The vote identifier.</param>
            public CheckInMessage(TKey userId, TValue voteId)
            {
                UserId = userId;
                VoteId = voteId;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// The _program view model
        /// </summary>
        private ProgramViewModel _programViewModel;
        /// <summary>
        /// The _function
        /// </summary>
        private ApplicationFunction _function;
        /// <summary>
        /// The _data service
        /// </summary>
        private IDataService _dataService;
        /// <summary>
        /// The _checkin token
        /// </summary>
        private SASResult _checkinToken;
        /// <summary>
        /// The _vote token
        /// </summary>
        private SASResult _voteToken;
        /// <summary>
        /// The _settings
        /// </summary>
        private IApplicationSettings _settings;
        /// <summary>
        /// The _dispatcher
        /// </summary>
        private IDispatcher _dispatcher;
        /// <summary>
        /// The _rating service
        /// </summary>
        private IRatingService _ratingService;
        /// <summary>
        /// The _current user
        /// </summary>
        private UserData _currentUser;
        /// <summary>
        /// The is sending
        /// </summary>
        private bool isSending;
        /// <summary>
        /// The _is running
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// The _is refreshing
        /// </summary>
        private bool _isRefreshing;
        /// <summary>
        /// The _vote data
        /// </summary>
        private VoteFrameData _voteData;
        /// <summary>
        /// The _selected answers
        /// </summary>
        private IEnumerable _selectedAnswers;
        /// <summary>
        /// The _score value
        /// </summary>
        private uint _scoreValue;
        /// <summary>
        /// The _selected scroll answer1
        /// </summary>
        private Answer _selectedScrollAnswer1;
        /// <summary>
        /// The _selected scroll answer2
        /// </summary>
        private Answer _selectedScrollAnswer2;
        /// <summary>
        /// The _is waiting for results
        /// </summary>
        private bool _isWaitingForResults;
        /// <summary>
        /// The _is result download error
        /// </summary>
        private bool _isResultDownloadError;
        /// <summary>
        /// The _answer selected command
        /// </summary>
        private RelayCommand<Answer> _answerSelectedCommand;
        /// <summary>
        /// The _send vote command
        /// </summary>
        private RelayCommand _sendVoteCommand;
        /// <summary>
        /// The _check in command
        /// </summary>
        private RelayCommand _checkInCommand;
        /// <summary>
        /// The _vote result refresh command
        /// </summary>
        private RelayCommand _voteResultRefreshCommand;
        /// <summary>
        /// The _send rating command
        /// </summary>
        private RelayCommand<string> _sendRatingCommand;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PollViewModel"/> class.
        /// </summary>
        /// <param name="programViewModel">The program view model.</param>
        /// <param name="function">The function.</param>
        /// <param name="dataService">The data service.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        /// <param name="ratingService">The rating service.</param>
        public PollViewModel(ProgramViewModel programViewModel, ApplicationFunction function, IDataService dataService,
            IApplicationSettings settings, IDispatcher dispatcher, IRatingService ratingService)
        {
            _programViewModel = programViewModel;
            _function = function;
            _dataService = dataService;
            _settings = settings;
            _currentUser = _settings.CurrentUser;
            _dispatcher = dispatcher;
            _ratingService = ratingService;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the view is doing an asynchronous operation.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        public bool IsRunning
        {
            get { return _isRunning; }
            set { Set(() => IsRunning, ref _isRunning, value); }
        }

        /// <summary>
        /// Gets or sets whether the view is doing a refresh operation.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is refreshing; otherwise, <c>false</c>.
        /// </value>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { Set(() => IsRefreshing, ref _isRefreshing, value); }
        }

        /// <summary>
        /// Gets or sets whether this instance has been successfully informed of being there.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is check in success; otherwise, <c>false</c>.
        /// </value>
        public bool IsCheckInSuccess
        {
            get
            {
                bool result = false;
                if (VoteData != null)
                {
                    // A missing settings object, dictionary or entry all read as not checked in.
                    Settings?.AppCheckIns?.TryGetValue(VoteData.VoteID, out result);
                }
                return result;
            }
            set
            {
                if (VoteData != null)
                {
                    // The settings dictionary is copied and reassigned, not mutated in place.
                    // Writing the property back is what lets the settings store persist the
                    // change.
                    var values = new Dictionary<uint, bool>(_settings.AppCheckIns);
                    values[VoteData.VoteID] = value;
                    _settings.AppCheckIns = values;
                    RaisePropertyChanged(() => IsCheckInSuccess);
                    CheckInCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets whether the user should be able to press the vote button.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is vote enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsVoteEnabled
        {
            get
            {
                // Voting is blocked only for a broadcast poll that is open and not yet checked in.
                // A null VoteData makes the first test true, so the result is enabled.
                return VoteData?.VoteType != VoteType.Broadcast || !VoteData.IsVoteOpen || IsCheckInSuccess;
            }
        }

        /// <summary>
        /// Gets whether the user voted on the question.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is vote success; otherwise, <c>false</c>.
        /// </value>
        public bool IsVoteSuccess
        {
            get
            {
                var result = false;
                try
                {
                    if (VoteData != null)
                    {
                        result = Settings?.GetAppVotesById(VoteData.VoteID) != null;
                    }
                }
                catch (Exception)
                {
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the vote configuration.
        /// </summary>
        /// <value>
        /// The vote data.
        /// </value>
        public VoteFrameData VoteData
        {
            get
            {
                if (_voteData != null)
                {
                    // IsVoteSuccess on the data object is recomputed from stored votes on every
                    // read. This keeps it current after SetAppVotesById without needing a separate
                    // notification.
                    _voteData.IsVoteSuccess = _settings.GetAppVotesById(_voteData.VoteID) != null;
                }
                return _voteData;
            }
            set
            {
                // Only a new vote must reset the stuff.
                if (value == null || (_voteData != null && _voteData.VoteID != value.VoteID))
                {
                    SelectedAnswers = null;
                }

                // Are we transitioning from open to alarm on the same vote?
                var isTransitioningFromOpenToAlarm = _voteData != null && value != null && _voteData.VoteID == value.VoteID &&
                                                     _voteData.VoteStatus == VoteStatus.VoteOpen && 
                                                     value.VoteStatus == VoteStatus.VoteAlarm;

                Set(() => VoteData, ref _voteData, value);
                if (_voteData != null)
                {
                    if (_voteData.Answers != null)
                    {
                        // The design settings are pushed onto every answer and result object
                        // because item templates bind to them per item. This must be repeated
                        // whenever a new instance arrives.
                        foreach (var item in _voteData.Answers)
                        {
                            item.ListDesign = ProgramViewModel.ProgramDesignConfig?.ListDesign;
                            item.VoteDesign = ProgramViewModel.ProgramDesignConfig?.VoteDesign;
                        }
                    }
                    if (_voteData.Results != null)
                    {
                        foreach (var result in _voteData.Results)
                        {
                            result.ListDesign = ProgramViewModel.ProgramDesignConfig?.ListDesign;
                        }
                    }

                    // We don't want to reset this if we are transitioning from open to alarm, but remain on the page,
                    // nor once the user has voted: GetResultsForVote shows the score voted.
                    if (!isTransitioningFromOpenToAlarm && !IsVoteSuccess)
                    {
                        ScoreValue = (uint)(_voteData.DefaultScore ?? _voteData.MinScore);
                    }
                }

                RaisePropertyChanged(() => IsVoteEnabled);
                RaisePropertyChanged(() => IsCheckInSuccess);
                RaisePropertyChanged(() => IsVoteSuccess);

                this.Dispatcher.BeginInvoke(() => { CheckInCommand.RaiseCanExecuteChanged(); SendVoteCommand.RaiseCanExecuteChanged(); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in rating mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in rating mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsInRatingMode { get; set; }

        /// <summary>
        /// Gets or sets the selected answers.
        /// </summary>
        /// <value>
        /// The selected answers.
        /// </value>
        public IEnumerable SelectedAnswers
        {
            get { return _selectedAnswers; }
            set
            {
                Set(ref _selectedAnswers, value);
                this.Dispatcher.BeginInvoke(() => { SendVoteCommand.RaiseCanExecuteChanged(); });
            }
        }

        /// <summary>
        /// Gets or sets the score value.
        /// </summary>
        /// <value>
        /// The score value.
        /// </value>
        public uint ScoreValue
        {
            get { return _scoreValue; }
            set { Set(ref _scoreValue, value); }
        }

        /// <summary>
        /// Gets or sets the selected scroll answer1.
        /// </summary>
        /// <value>
        /// The selected scroll answer1.
        /// </value>
        public Answer SelectedScrollAnswer1
        {
            get { return _selectedScrollAnswer1; }
            set
            {
                Set(ref _selectedScrollAnswer1, value);
                this.Dispatcher.BeginInvoke(() => { SendVoteCommand.RaiseCanExecuteChanged(); });
            }
        }

        /// <summary>
        /// Gets or sets the selected scroll answer2.
        /// </summary>
        /// <value>
        /// The selected scroll answer2.
        /// </value>
        public Answer SelectedScrollAnswer2
        {
            get { return _selectedScrollAnswer2; }
            set
            {
                Set(ref _selectedScrollAnswer2, value);
                this.Dispatcher.BeginInvoke(() => { SendVoteCommand.RaiseCanExecuteChanged(); });
            }
        }

        /// <summary>
        /// Gets whether an answer has been selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has selected answer; otherwise, <c>false</c>.
        /// </value>
        public bool HasSelectedAnswer
        {
            get
            {
                return SelectedAnswers != null && SelectedAnswers.OfType<Answer>().Any();
            }
        }

        /// <summary>
        /// Gets the program view model.
        /// </summary>
        /// <value>
        /// The program view model.
        /// </value>
        public ProgramViewModel ProgramViewModel
        {
            get { return _programViewModel; }
        }

        /// <summary>
        /// Gets the application function.
        /// </summary>
        /// <value>
        /// The application function.
        /// </value>
        public ApplicationFunction ApplicationFunction
        {
            get { return _function; }
        }

        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <value>
        /// The current user.
        /// </value>
        protected UserData CurrentUser
        {
            get { return _currentUser; }
        }

        /// <summary>
        /// Gets the data service.
        /// </summary>
        /// <value>
        /// The data service.
        /// </value>
        protected IDataService DataService
        {
            get { return _dataService; }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        protected IApplicationSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Gets the dispatcher.
        /// </summary>
        /// <value>
        /// The dispatcher.
        /// </value>
        public IDispatcher Dispatcher
        {
            get { return _dispatcher; }
        }

        /// <summary>
        /// Gets or sets whether this instance is waiting for results.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is waiting for results; otherwise, <c>false</c>.
        /// </value>
        public bool IsWaitingForResults
        {
            get { return _isWaitingForResults; }
            set { Set(ref _isWaitingForResults, value); }
        }

        /// <summary>
        /// Gets or sets whether an error occurred while downloading results.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is result download error; otherwise, <c>false</c>.
        /// </value>
        public bool IsResultDownloadError
        {
            get { return _isResultDownloadError; }
            set { Set(ref _isResultDownloadError, value); }
        }

        /// <summary>
        /// Gets the name of the send button.
        /// </summary>
        /// <value>
        /// The name of the send button.
        /// </value>
        public string SendButtonTitle
        {
            get
            {
                if (VoteData?.AnswerType == AnswerType.Score || VoteData?.AnswerType == AnswerType.ScoreButtons)
                {
                    return ProgramViewModel?.AppDictionary.Values["SecondScreenPage_ButtonSendScoreLabel"];
                }
                else
                {
                    return ProgramViewModel?.AppDictionary.Values["SecondScreenPage_ButtonSendLabel"];
                }
            }
        }

        /// <summary>
        /// Gets the answer selected command.
        /// </summary>
        /// <value>
        /// The answer selected command.
        /// </value>
        public RelayCommand<Answer> AnswerSelectedCommand
        {
            get
            {
                return _answerSelectedCommand ?? (_answerSelectedCommand = new RelayCommand<Answer>(async o =>
                {
                    // Only yes/no polls send directly on tap. For other types, a tap just selects,
                    // and sending goes through SendVoteCommand.
                    if (o != null && VoteData != null && VoteData.IsYesNoAnswer)
                    {
                        await SendVote(new uint[] { o.AnswerID });
                    }
                },
                (p) =>
                {
                    // The answer buttons are disabled while a send is in progress, after a vote is
                    // stored, or when the poll is closed.
                    return !(isSending || IsVoteSuccess) && VoteData != null && VoteData.IsVoteOpen;
                }));
            }
        }

        /// <summary>
        /// Gets the send vote command.
        /// </summary>
        /// <value>
        /// The send vote command.
        /// </value>
        public RelayCommand SendVoteCommand
        {
            get
            {
                return _sendVoteCommand ?? (_sendVoteCommand = new RelayCommand(async () =>
                {
                    uint[] answers = null;

                    // Assumes VoteData is non-null and that the inputs for the current type are
                    // set; the can-execute check below asks for the scroll answers.
                    switch (VoteData.AnswerType)
                    {
                        case AnswerType.SimpleSelect:
                        case AnswerType.MultiSelect:
                            answers = SelectedAnswers.OfType<Answer>().Select(r => r.AnswerID).ToArray();
                            break;
                        case AnswerType.Score:
                        case AnswerType.ScoreButtons:
                            answers = new uint[] { ScoreValue };
                            break;
                        case AnswerType.SimpleScroll:
                            answers = new uint[] { SelectedScrollAnswer1.AnswerID };
                            break;
                        case AnswerType.DoubleScroll:
                            answers = new uint[] { ScrollAnswerUtils.CreateValue(SelectedScrollAnswer1.AnswerID, SelectedScrollAnswer2.AnswerID) };
                            break;
                    }

                    if (answers != null)
                    {
                        await SendVote(answers);
                    }
                },
                () =>
                {
                    if (!(isSending || IsVoteSuccess))
                    {
                        // Check inputs
                        if (!(
                            HasSelectedAnswer ||
                            VoteData?.AnswerType == AnswerType.Score ||
                            VoteData?.AnswerType == AnswerType.ScoreButtons ||
                            VoteData?.AnswerType == AnswerType.SimpleScroll && SelectedScrollAnswer1 != null ||
                            VoteData?.AnswerType == AnswerType.DoubleScroll && SelectedScrollAnswer1 != null && SelectedScrollAnswer2 != null))
                        {
                            return false;
                        }

                        return true;
                    }

                    return false;
                }));
            }
        }

        /// <summary>
        /// Gets the check in command.
        /// </summary>
        /// <value>
        /// The check in command.
        /// </value>
        public RelayCommand CheckInCommand
        {
            get
            {
                // The check-in button stays enabled until a check-in for the current VoteID is
                // recorded in settings.
                return _checkInCommand ?? (_checkInCommand = new RelayCommand(SendCheckin, () =>
                    !IsCheckInSuccess
                ));
            }
        }

        /// <summary>
        /// Gets the vote result refresh command.
        /// </summary>
        /// <value>
        /// The vote result refresh command.
        /// </value>
        public RelayCommand VoteResultRefreshCommand
        {
            get
            {
                return _voteResultRefreshCommand ?? (_voteResultRefreshCommand = new RelayCommand(async () =>
                {
                    IsRefreshing = true;
                    // false keeps the full-screen waiting indicator hidden during pull-to-refresh,
                    // because IsRefreshing already shows progress.
                    await GetResultsForVote(VoteData, false);
                    IsRefreshing = false;

                    SELDENOR.Mobile.Core.Helpers.MobileAnalytics.TrackEvent("UX", "PollRefresh", "AppEvent", 0);
                }));
            }
        }

        /// <summary>
        /// Gets the send rating command.
        /// </summary>
        /// <value>
        /// The send rating command.
        /// </value>
        public RelayCommand<string> SendRatingCommand
        {
            get
            {
                return _sendRatingCommand ?? (_sendRatingCommand = new RelayCommand<string>(SendRating));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sends the rating.
        /// </summary>
        /// <param name="action">The action.</param>
        protected virtual void SendRating(string action)
        {
            // "YES" also records today's UTC date, presumably so the prompt's timing can be judged
            // later. Any other value only sets rating mode. IsInRatingMode raises no change
            // notification; it is set before the rating page opens, so leaving for it keeps the
            // live content subscribed.
            IsInRatingMode = true;
            if (action == "NO")
            {
                _ratingService.NavigateToRatingPage();
            }
            else if (action == "YES")
            {
                _ratingService.NavigateToStoreRatingPage();
                _settings.RatingDate = DateTime.UtcNow.Date;
            }
        }

        /// <summary>
        /// Downloads the poll config.
        /// </summary>
        /// <returns></returns>
        public async Task GetPollConfig()
        {
            // Results are resolved before VoteData is assigned, so the first binding pass already
            // carries IsSelected flags and the restored selections.
            var voteData = await this._dataService.GetAppPollConfigAsync(_function.Data);
            await GetResultsForVote(voteData);
            VoteData = voteData;
        }

        /// <summary>
        /// Gets the results for the vote.
        /// </summary>
        /// <param name="voteData">The vote data.</param>
        /// <param name="isWaitingForResultsIndicatorEnabled">if set to <c>true</c> [is waiting for results indicator enabled].</param>
        /// <returns></returns>
        protected async Task GetResultsForVote(VoteFrameData voteData, bool isWaitingForResultsIndicatorEnabled = true)
        {
            if (voteData == null)
            {
                return;
            }

            uint pollId = voteData.VoteID;
            bool isShowResultAfterVote = voteData.ShowResultType == ShowResultType.AfterVote;
            uint[] votes = _settings.GetAppVotesById(pollId);

            SetSelectedAnswersAndScoreValue(voteData, votes);

            // We need to get the results from the server when it's:
            // * Single or repeatable with the ShowResultType set to AfterVote, AND the user has votes.
            // * Broadcast, when the vote status is Result. (Poll done)
            if ((isShowResultAfterVote && votes != null) || voteData.VoteStatus == VoteStatus.Result)
            {
                IsWaitingForResults = isWaitingForResultsIndicatorEnabled;

                // For broadcast polls in Result status, the results already inside voteData are
                // used and no service call is made. Only AfterVote polls fetch from the server.
                IEnumerable<Result> results = voteData.Results;
                // Need to call service?
                if (isShowResultAfterVote)
                {
                    results = await _dataService.GetVoteResultsAsync(voteData.VoteID);
                }

                if (results != null)
                {
                    IsResultDownloadError = false;
                    bool hasZeroPercent = false;
                    // The results are materialised once so that the IsSelected flags set below
                    // persist on the same objects that are later assigned back.
                    IList<Result> resultList = results as IList<Result> ?? results.ToList();
                    // Build a list of selected answer state.
                    if (votes != null)
                    {
                        // With no local votes, nothing is marked selected and hasZeroPercent stays
                        // false. This means results for someone who has not voted never trigger a
                        // retry. An answer the server counts is there even when its percent
                        // rounds to 0; only without a count does 0 percent stand for not counted.
                        foreach (Result result in resultList)
                        {
                            result.IsSelected = votes.Contains(result.AnswerID);
                            if (result.IsSelected && (result.Count ?? result.Percent) == 0)
                            {
                                hasZeroPercent = true;
                            }
                        }
                    }

                    // In some cases the server doesn't have the results in time, so we are forced to try again until there are results for the selected item.
                    if (isShowResultAfterVote && hasZeroPercent)
                    {
                        // Give the server a bit of time to prepare the results.
                        await Task.Delay(5000);
                        // Get them again.
                        await GetResultsForVote(voteData);
                    }
                    else
                    {
                        // Only assign if done, so we don't update twice.
                        voteData.Results = resultList.ToList();
                        IsWaitingForResults = false;
                    }
                }
                else
                {
                    // A null result set shows the error state. IsWaitingForResults is not reset
                    // here, so the waiting indicator can stay on alongside the error.
                    IsResultDownloadError = true;
                }
            }
        }

        /// <summary>
        /// Sets the selected answers and score value.
        /// </summary>
        /// <param name="voteData">The vote data.</param>
        /// <param name="votes">The votes.</param>
        private void SetSelectedAnswersAndScoreValue(VoteFrameData voteData, uint[] votes)
        {
            // User has voted.
            if (votes != null)
            {
                // Score and scroll votes are stored as a single value. For score types it is the
                // score itself; for DoubleScroll it is both ids packed by
                // ScrollAnswerUtils.CreateValue. An empty array yields 0.
                uint voteValue = votes.FirstOrDefault();
                if (voteData.AnswerType == AnswerType.Score || voteData.AnswerType == AnswerType.ScoreButtons)
                {
                    ScoreValue = voteValue;
                }
                else if (voteData.AnswerType == AnswerType.SimpleScroll)
                {
                    SelectedScrollAnswer1 = voteData.Answers.FirstOrDefault(x => x.AnswerID == voteValue);
                }
                else if (voteData.AnswerType == AnswerType.DoubleScroll)
                {
                    SelectedScrollAnswer1 = voteData.Answers.FirstOrDefault(x => x.AnswerID == ScrollAnswerUtils.GetAnswerId1FromValue(voteValue));
                    SelectedScrollAnswer2 = voteData.Answers.FirstOrDefault(x => x.AnswerID == ScrollAnswerUtils.GetAnswerId2FromValue(voteValue));
                }
                else
                {
                    // Select types map the stored ids back onto Answer instances from this
                    // voteData, so the selection refers to objects the list actually displays.
                    SelectedAnswers = voteData.Answers.Where(o => votes.Contains(o.AnswerID)).ToList();
                }
            }
            // Reassign the user's current selections.
            else if (SelectedAnswers != null)
            {
                // When there is no stored vote, the current selection is copied into a new list.
                // The new reference makes Set raise change notification and re-sync the view's
                // selection.
                SelectedAnswers = SelectedAnswers.OfType<Answer>().ToList();
            }
        }

        /// <summary>
        /// Sends the checkin.
        /// </summary>
        private async void SendCheckin()
        {
            IsRunning = true;
            try
            {
                // Tokens are cached per view model and reused until they expire. The token request
                // is keyed by VoteID, but the cache is not, so a poll change reuses the old token
                // until expiry.
                if (_checkinToken == null || _checkinToken.IsExpired)
                {
                    _checkinToken = await _dataService.GetSASTokenAsync(VoteData.VoteID.ToString(), SASTokenType.CheckIn);
                }

                // The property names are serialized through the JsonProperty attributes on
                // CheckInMessage, so renaming the C# properties does not change the payload.
                var value = JsonConvert.SerializeObject(new CheckInMessage<string, uint>(_currentUser.UserId, VoteData.VoteID));
                await _dataService.SendMessageToEventHubAsync(_checkinToken.SASToken, value);
                // IsCheckInSuccess is recorded only if no exception was thrown. The bool returned
                // by the send is ignored here, unlike in SendVote.
                IsCheckInSuccess = true;
            }
            catch (Exception)
            {
            }
            finally { IsRunning = false; }
        }

        /// <summary>
        /// Sends the vote.
        /// </summary>
        /// <param name="answerIds">The answer ids.</param>
        /// <returns></returns>
        private async Task SendVote(uint[] answerIds)
        {
            // isSending is a plain field with no change notification. The command CanExecute
            // delegates read it, but nothing raises CanExecuteChanged when it flips. Buttons
            // refresh only when some other trigger, such as the VoteData setter, raises it.
            isSending = true;
            if (VoteData != null)
            {
                // The progress indicator is shown for every answer type except yes/no. For yes/no,
                // the answer's own selection state and IsVoteSending carry the feedback instead.
                IsRunning = !VoteData.IsYesNoAnswer;
                // Yes / No requires the vote state on the view to be set instantaneously.
                VoteData.IsVoteSending = VoteData.IsYesNoAnswer;

                // Only the first id is used to mark the yes/no selection. An empty array skips the
                // marking but still goes on to send.
                if (VoteData.IsYesNoAnswer && answerIds.Length > 0)
                {
                    VoteData.UpdateYesNoSelectionState(answerIds[0]);
                }
            }

            // The async lambda runs on a thread-pool thread. Everything inside it, including
            // VoteData assignments and IsRunning changes, raises property-changed off the
            // dispatcher. That is why the VoteData setter marshals its RaiseCanExecuteChanged
            // calls through Dispatcher.BeginInvoke.
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    if (_voteToken == null || _voteToken.IsExpired)
                    {
                        _voteToken = await _dataService.GetSASTokenAsync(VoteData.VoteID.ToString(), SASTokenType.Vote);
                    }

                    var votingItem = new VotingItem { UserID = _currentUser.UserId, VoteID = VoteData.VoteID, AnswerIDs = answerIds == null ? null : answerIds.ToList() };
                    var value = JsonConvert.SerializeObject(votingItem);
                    // The vote is stored locally only when the event hub send reports success. A
                    // false result leaves no trace, so IsVoteSuccess stays false and the user can
                    // vote again. Exceptions are swallowed by the empty catch below.
                    if (await _dataService.SendMessageToEventHubAsync(_voteToken?.SASToken, value))
                    {
                        // The vote must be saved before VoteData is reassigned. The VoteData
                        // getter derives IsVoteSuccess from this stored entry, and
                        // GetResultsForVote reads the same entry to decide whether to fetch
                        // results.
                        _settings.SetAppVotesById(VoteData.VoteID, answerIds);

                        var voteData = VoteData;
                        // Setting null and then the same instance after 500 ms forces bindings to
                        // drop and rebuild the view. Assigning the same reference directly would
                        // be ignored by Set, which compares values. The null pass also clears
                        // SelectedAnswers, which GetResultsForVote restores from the stored votes.
                        VoteData = null;
                        await Task.Delay(500);
                        VoteData = voteData;
                        VoteData.IsVoteSending = false;

                        // The local voteData copy is passed here, not VoteData. This keeps the
                        // fetch tied to this poll even if VoteData changes during the awaits.
                        await GetResultsForVote(voteData);
                        OnVoteSendCompleted();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // This always runs after the send attempt, success or failure, so the vote
                    // buttons can become usable again. VoteData may have been cleared by then,
                    // hence the null check.
                    isSending = false;
                    IsRunning = false;
                    if (VoteData != null)
                    {
                        VoteData.IsVoteSending = false;
                    }
                }
            });
        }

        /// <summary>
        /// Called when [vote send completed].
        /// </summary>
        protected virtual void OnVoteSendCompleted()
        {
        }

        /// <summary>
        /// Called before the ViewModel is displayed by a view.
        /// </summary>
        public override async void OnStart()
        {
            base.OnStart();

            // When offline, no config is loaded and VoteData stays unset. The screen view is
            // tracked in both cases.
            if (!ConnectivityService.IsConnected)
            {
                await ShowNoInternetMessage();
            }
            else
            {
                await GetPollConfig();
            }

            MobileAnalytics.TrackScreen("PollPage", this.ProgramViewModel.App.AppID, this.ApplicationFunction.ApplicationFunctionId);
        }
        #endregion
    }
}
