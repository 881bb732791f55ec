/*
 * Runs a standalone quiz game in which the player spreads credit over the answer doors of a chosen
 * quiz and keeps only what sits on the right answer. One status command works as a state machine.
 * Waiting clears the game, Choice refreshes the quiz database when needed and loads quizzes for
 * the current level, Opened starts or resumes a game and a one-second timer, Closed reveals the
 * answers and carries surviving credit forward, and Summary reports the result. Door taps move
 * credit between an unplaced pool and the selected quiz's answers. Most transitions save the
 * active game to settings per app, and it is read back on start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Gallery;
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.ViewModels;
using CommonServiceLocator;
using SELDENOR.Mobile.Core.Utils;
using SELDENOR.Mobile.Core.Helpers;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class StandaloneQuizGameViewModel : BaseViewModel, IApplicationFunctionViewModel
    {
        #region Fields

        readonly ProgramViewModel _programViewModel;
        readonly ApplicationFunction _function;
        readonly IDataService _dataService;
        readonly IApplicationSettings _settings;
        readonly TimerWithTaskDelay _statusTimer;
        readonly IDialogService _dialog;
        /// <summary>
        /// Quiz level used when fetching quizzes; it starts at 1 and is reset or resumed each time
        /// Choice is entered.
        /// </summary>
        uint _level;
        /// <summary>
        /// Game in progress. It is persisted per app ID through the settings, so a closed app can
        /// resume it.
        /// </summary>
        StandaloneGame _activeGame;
        StandaloneGameQuizStatus _status;
        StandaloneGameQuiz _selectedQuiz;
        List<StandaloneGameQuiz> _quizes;
        /// <summary>
        /// Credit not yet placed on any door. This differs from ActiveGame.AvailableCredit, which
        /// is the whole stake for the current quiz.
        /// </summary>
        uint _availableCredit;

        #endregion

        #region Constructors

        public StandaloneQuizGameViewModel(ProgramViewModel programViewModel, ApplicationFunction function, IDataService dataService, IApplicationSettings settings) 
            : base()
        {
            _programViewModel = programViewModel;
            _function = function;
            _dataService = dataService;
            _settings = settings;
            // The timer only drives the elapsed-time display; game time is added to the game
            // separately when a quiz closes.
            _statusTimer = new TimerWithTaskDelay() { Interval = TimeSpan.FromSeconds(1) };
            _statusTimer.Tick += (sender, e) => {
                RaisePropertyChanged(() => ActiveQuizElapsedTime);
            };
            _dialog = ServiceLocator.Current.GetInstance<IDialogService>();
            // Level begins at 1 until Choice recomputes it from the active game.
            _level = 1;
        }

        #endregion

        #region Properties

        public ProgramViewModel ProgramViewModel
        {
            get { return _programViewModel; }
        }

        public ApplicationFunction ApplicationFunction
        {
            get { return _function; }
        }

        public uint Level
        {
            get { return _level; }
            set { Set(ref _level, value, propertyName: "Level"); }
        }

        public bool HasQuizes
        {
            get { return _quizes != null && _quizes.Count > 0; }
        }

        /// <summary>
        /// True when no download timestamp is stored for the app. False when the config has no
        /// timestamp. Otherwise true only when the config's timestamp is later than the stored one
        /// converted to local time; for example, a config time of 12:00 against a stored 11:00
        /// means an update.
        /// </summary>
        public bool HasDatabaseUpdate
        {
            get
            {
                var config = this._programViewModel.ProgramStartConfig;
                var modifiedAt = this._settings.GetQuizDatabaseModifiedAt(_programViewModel.App.AppID);
                return modifiedAt != null ? (config.StandaloneGSDBModifiedAt != null ? config.StandaloneGSDBModifiedAt > modifiedAt.Value.ToLocalTime() : false) : true;
            }
        }

        public StandaloneGame ActiveGame
        {
            get { return _activeGame; }
            set
            {
                // Persisting and clearing the game are done by the status command, not by this
                // setter.
                Set(() => ActiveGame, ref _activeGame, value);
            }
        }

        public StandaloneGameQuizStatus Status
        {
            get { return _status; }
            // IsQuizActive and IsQuizOpened derive from Status, so bindings are notified here with
            // every change.
            set
            {
                Set(ref _status, value, propertyName: "Status");
                RaisePropertyChanged(() => IsQuizActive);
                RaisePropertyChanged(() => IsQuizOpened);
            }
        }

        public StandaloneGameQuiz SelectedQuiz
        {
            get { return _selectedQuiz;  }
            set
            {
                Set(ref _selectedQuiz, value, propertyName: "SelectedQuiz");
            }
        }

        public List<StandaloneGameQuiz> Quizes
        {
            get { return _quizes; }
            set
            {
                Set(ref _quizes, value, propertyName: "Quizes");
                RaisePropertyChanged("HasQuizes");
            }
        }

        /// <summary>
        /// Setting this also refreshes IsAnswerLimit and pushes the game's stake into every
        /// answer's maximum through InitAnswers, so door views update after each tap.
        /// </summary>
        public uint AvailableCredit
        {
            get { return _availableCredit; }
            set {
                Set(() => AvailableCredit, ref _availableCredit, value);
                RaisePropertyChanged(() => IsAnswerLimit);
                InitAnswers();
            }
        }

        /// <summary>
        /// Both times are cut to whole seconds so each timer tick shows a clean step. A quiz
        /// started at 10:00:05.900 and read at 10:00:07.100 shows 2 seconds, not 1.2.
        /// </summary>
        public TimeSpan ActiveQuizElapsedTime
        {
            get {
                if (ActiveGame == null)
                    return TimeSpan.Zero;
                var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                var quizStartedAt = new DateTime(ActiveGame.QuizStartedAt.Year, ActiveGame.QuizStartedAt.Month, ActiveGame.QuizStartedAt.Day, ActiveGame.QuizStartedAt.Hour, ActiveGame.QuizStartedAt.Minute, ActiveGame.QuizStartedAt.Second);
                return ActiveGame == null ? TimeSpan.Zero : now - quizStartedAt;
            }
        }

        /// <summary>
        /// Closed still counts as active because answers are being revealed on screen.
        /// </summary>
        public bool IsQuizActive
        {
            get { return Status == StandaloneGameQuizStatus.Opened || Status == StandaloneGameQuizStatus.Closed; }
        }

        public bool IsQuizOpened
        {
            get { return Status == StandaloneGameQuizStatus.Opened; }
        }

        /// <summary>
        /// Shows the current quiz number against the total. With NumberOfQuiz 2 and QuizNumber 8
        /// this gives "3/8"; with no game both parts are empty and only "/" is shown.
        /// </summary>
        public string ActiveGameStatus
        {
            get { return String.Format("{0}/{1}", ActiveGame?.NumberOfQuiz + 1, ActiveGame?.QuizNumber); }
        }

        /// <summary>
        /// Outside the Opened state every door is locked. When no unplaced credit is left it also
        /// reports true, and otherwise it becomes true once the doors holding credit reach the
        /// quiz's AnswerLimit.
        /// </summary>
        public bool IsAnswerLimit
        {
            get {
                if (this.Status != StandaloneGameQuizStatus.Opened)
                {
                    return true;
                }

                return this.AvailableCredit != 0 ? (this.SelectedQuiz?.Answers.Count(x => x.Credit != 0) >= this.SelectedQuiz?.AnswerLimit) : true; 
            }
        }

        #endregion

        #region Commands

        RelayCommand<StandaloneGameQuizStatus> _setGameStatusCommand;
        public RelayCommand<StandaloneGameQuizStatus> SetGameStatusCommand
        {
            get
            {
                return
                    _setGameStatusCommand ??
                    (_setGameStatusCommand = new RelayCommand<StandaloneGameQuizStatus>(async (s) => {
                        // Status is set before the switch so bindings see the new phase while the
                        // slower steps below still run.
                        Status = s;
                        switch (Status)
                        {
                            case StandaloneGameQuizStatus.Waiting:
                                {
                                    // Dropping the game here means the save after the switch
                                    // stores no active game for the app.
                                    ActiveGame = null;
                                    RaisePropertyChanged(() => HasDatabaseUpdate);
                                    break;
                                }
                            case StandaloneGameQuizStatus.Choice:
                                {
                                    var config = this._programViewModel.ProgramStartConfig;
                                    // The quizzes are of the level of the game Opened goes on with.
                                    Level = ActiveGame == null || ActiveGame.IsFinished || ActiveGame.AvailableCredit == 0 ? 1 : ActiveGame.Level;
                                    if (this.HasDatabaseUpdate)
                                    {
                                        // The database is downloaded first and quizzes are fetched
                                        // afterwards either way, so an older local database can
                                        // still supply quizzes.
                                        IsLoading = true;
                                        var success = await this._dataService.UpdateStandaloneQuizGameDatabase(config.StandaloneGSDBUrl, this._programViewModel.App.AppID);

                                        var results = await this.GetRandomQuiz();
                                        if (success)
                                        {
                                            // The stored timestamp only moves forward on a
                                            // successful download, so a failed one is retried on
                                            // the next Choice.
                                            if (config.StandaloneGSDBModifiedAt.HasValue)
                                                this._settings.SetQuizDatabaseModifiedAt(this._programViewModel.App.AppID, config.StandaloneGSDBModifiedAt);
                                        }
                                        else if (results == null)
                                        {
                                            // Neither download nor quizzes are available, so the
                                            // page is left.
                                            await this._dialog.DisplayAlert("Figyelem!", "Az adatbázis letöltése nem sikerült. Próbáld meg később.", "OK");
                                            Navigation.GoBack();
                                        }
                                        else
                                        {
                                            await this._dialog.DisplayAlert("Figyelem!", "Az adatbázis frissítése nem sikerült. A játék a régi adatbázist fogja használni.", "OK");
                                        }
                                    }
                                    else
                                    {
                                        await GetRandomQuiz();
                                    }
                                    IsLoading = false;
                                    // Choice returns here and skips the save and notifications at
                                    // the end of the command.
                                    return;
                                }
                            case StandaloneGameQuizStatus.Opened:
                                {
                                    if (ActiveGame != null)
                                    {
                                        // A finished or bankrupt game cannot be resumed, so a
                                        // fresh one is created in its place.
                                        if (ActiveGame.IsFinished || ActiveGame.AvailableCredit == 0)
                                        {
                                            ActiveGame = null;
                                        }
                                    }
                                    if (this.ActiveGame == null) 
                                    {
                                        // A new game starts with the configured initial credit, at
                                        // level 1, with no quizzes completed.
                                        this.ActiveGame = new StandaloneGame()
                                        {
                                            GameId = Guid.NewGuid(),
                                            AvailableCredit = _programViewModel.ProgramStartConfig.StandaloneGSInitCredit,
                                            QuizNumber = 8,
                                            Level = 1,
                                            NumberOfQuiz = 0
                                        };
                                    }

                                    ActiveGame.QuizStartedAt = DateTime.Now;
                                    // The whole stake starts unplaced. This setter also refreshes
                                    // the answers' maximum credit.
                                    AvailableCredit = ActiveGame.AvailableCredit;
                                    // The quiz list is cleared so Choice loads a new set for the
                                    // next round.
                                    Quizes = null;
                                    MobileAnalytics.TrackEvent("StandaloneGame", "GameStarted", (ActiveGame.NumberOfQuiz + 1).ToString());
                                    MobileAnalytics.TrackEvent("StandaloneGame", "QuizStarted", SelectedQuiz?.Id.ToString());
                                    _statusTimer.Start();
                                    break;
                                }
                            case StandaloneGameQuizStatus.Closed:
                                {
                                    _statusTimer.Stop();
                                    // The quiz's elapsed seconds are added to the game total that
                                    // Summary sends.
                                    ActiveGame.EllapsedTime += ActiveQuizElapsedTime;
                                    // Ordering by a fresh Guid string for each answer shuffles the
                                    // reveal order. Each answer is shown after a one-second pause,
                                    // and wrong ones lose their credit.
                                    foreach (var answerData in SelectedQuiz.Answers.OrderBy(a => Guid.NewGuid().ToString()))
                                    {
                                        await Task.Delay(1000);
                                        answerData.IsWrongAnswer = (SelectedQuiz.RightAnswerId != answerData.AnswerId);
                                        if (answerData.IsWrongAnswer)
                                        {
                                            answerData.Credit = 0;
                                        }
                                    }

                                    // Only credit on the right door survives and becomes the stake
                                    // for the next quiz.
                                    ActiveGame.AvailableCredit = (uint)SelectedQuiz.Answers.Sum(x => x.Credit);
                                    if (ActiveGame.AvailableCredit > 0)
                                    {
                                        ActiveGame.NumberOfQuiz++;
                                        // The level is derived from how many quizzes have been
                                        // passed, and Choice uses it for the next fetch.
                                        ActiveGame.Level = QuizHelper.GetLevel(ActiveGame.NumberOfQuiz);
                                    }
                                    else
                                    {
                                        // A lost game waits an extra three seconds before the
                                        // summary.
                                        await Task.Delay(3000);
                                    }

                                    await Task.Delay(1000);
                                    // The command calls itself: no credit or a finished game goes
                                    // to Summary, otherwise play returns to Choice for the next
                                    // quiz.
                                    SetGameStatusCommand.Execute(ActiveGame.AvailableCredit == 0 || ActiveGame.IsFinished ? StandaloneGameQuizStatus.Summary : StandaloneGameQuizStatus.Choice);
                                    break;
                                }
                            case StandaloneGameQuizStatus.Summary:
                                {
                                    // The result sent is the game ID, the final credit, the number
                                    // of passed quizzes and the total time in whole seconds.
                                    await _dataService.SendStandaloneGSResultAsync(_programViewModel.App.AppID, ActiveGame.GameId, ActiveGame.AvailableCredit, ActiveGame.NumberOfQuiz, (uint)ActiveGame.EllapsedTime.TotalSeconds);
                                    break;
                                }
                        }

                        // Except after Choice, every status change saves the active game, or its
                        // absence, under the app ID so Initialize can restore it.
                        _settings.SetActiveStandaloneGameByAppId(_programViewModel.App.AppID, ActiveGame);
                        RaisePropertyChanged(() => IsQuizActive);
                        RaisePropertyChanged(() => ActiveGame);
                        RaisePropertyChanged(() => ActiveGameStatus);
                    }));
            }
        }

        RelayCommand<StandaloneGameQuiz> _selectQuizCategoryCommand;
        public RelayCommand<StandaloneGameQuiz> SelectQuizCategoryCommand
        {
            get {
                return _selectQuizCategoryCommand
                    ?? (_selectQuizCategoryCommand = new RelayCommand<StandaloneGameQuiz>(x => {

                        // The quiz is stored before Opened runs so the QuizStarted event can log
                        // its ID.
                        SelectedQuiz = x;
                        SetGameStatusCommand.Execute(StandaloneGameQuizStatus.Opened);
                    }));
            }
        }

        RelayCommand<StandaloneGameAnswer> _doorTappedCommand;
        public RelayCommand<StandaloneGameAnswer> DoorTappedCommand
        {
            get
            {
                return _doorTappedCommand
                    ?? (_doorTappedCommand = new RelayCommand<StandaloneGameAnswer>(
                    answerData => {

                        // Taps are ignored until a quiz is selected and a game exists.
                        if (answerData != null && SelectedQuiz != null && ActiveGame != null)
                        {
                            // An empty door cannot be opened once the limit is hit, but a door
                            // that already holds credit can still be tapped.
                            if (answerData.Credit == 0 && IsAnswerLimit)
                                return;
                            // The step is the stake split over AnswerLimit, rounded up, then cut
                            // down to whole millions. A stake of 10,000,000 with a limit of 3
                            // gives 3,333,334 and then 3,000,000. A stake of 500,000 with a limit
                            // of 2 gives 250,000, which cuts to 0, so the whole unplaced credit is
                            // used.
                            decimal credit = Math.Ceiling(ActiveGame.AvailableCredit / (decimal)SelectedQuiz.AnswerLimit);
                            credit = Math.Floor(credit / 1000000) * 1000000;
                            // The step is capped at the unplaced credit. With 1,000,000 unplaced
                            // and a step of 3,000,000, only 1,000,000 is placed.
                            if (credit == decimal.Zero || credit > AvailableCredit)
                                credit = AvailableCredit;
                            // With unplaced credit the step is added to the door. With none, the
                            // door is emptied, which returns its credit to the pool on the next
                            // line.
                            answerData.Credit = credit <= AvailableCredit && AvailableCredit > 0 ? answerData.Credit + (uint)credit : 0U;
                            // What is not on a door yet is what the next tap can place.
                            AvailableCredit = (uint)(ActiveGame.AvailableCredit - SelectedQuiz.Answers.Sum(x => x.Credit));

                        }
                    }, answerData => Status == StandaloneGameQuizStatus.Opened));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Two quizzes are requested for the current level. On a null result the old list is kept
        /// and null is returned, which Choice treats as no quizzes being available.
        /// </summary>
        public async Task<IEnumerable<StandaloneGameQuiz>> GetRandomQuiz()
        {
            var quizes = await _dataService.GetRandomStandaloneQuizzes(_programViewModel.App.AppID, _level, 2);
            if (quizes != null)
            {
                Quizes = new List<StandaloneGameQuiz>(quizes);
            }

            return quizes;
        }

        public void Initialize()
        {
            // A null result means no saved game, so the next Opened starts a new one.
            ActiveGame = _settings.GetActiveStandaloneGameByAppId(_programViewModel.App.AppID);
        }

        /// <summary>
        /// Each answer's maximum is the game's whole stake, not the unplaced pool.
        /// </summary>
        public void InitAnswers()
        {
            //Update values for already initialized answers
            if (SelectedQuiz?.Answers != null)
            {
                foreach (var answer in SelectedQuiz.Answers)
                {
                    answer.AnswerMaxCredit = ActiveGame.AvailableCredit;
                }
            }
        }

        public void Disappearing()
        {
            // Stops the elapsed-time ticks while the page is hidden. Opened starts the timer
            // again.
            _statusTimer.Stop();
        }
        
        #endregion

        #region Base Overrides

        public async override void OnStart()
        {
            base.OnStart();

            // Without a connection the saved game is not loaded, but the screen view is still
            // tracked.
            if (!ConnectivityService.IsConnected)
            {
                await ShowNoInternetMessage();
            }
            else
            {
                Initialize();
            }

            MobileAnalytics.TrackScreen("StandaloneQuizGamePage", this.ProgramViewModel.App.AppID, this.ApplicationFunction.ApplicationFunctionId, false, null);
        }

        #endregion
    }
}
