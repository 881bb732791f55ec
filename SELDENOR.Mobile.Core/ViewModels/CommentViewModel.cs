/*
 * Lets the user send a free-text comment for one application function, and loads that function's
 * comment settings when the page starts. A send gets a shared-access token, posts the text to an
 * event hub through the data service, and then shows a confirmation text looked up in the
 * program's dictionary. IsRunning stays raised while a send is in progress.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.NavigationParameters;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class CommentViewModel : BaseViewModel, IApplicationFunctionViewModel
    {
        /// <summary>
        /// Cached between sends and requested again only when it is still null or reports itself
        /// expired, so repeated comments reuse one token.
        /// </summary>
        private SASResult _commentToken;
        private readonly IDataService _dataService;
        private readonly ProgramViewModel _programViewModel;
        private readonly ApplicationFunction _function;
        private bool _isRunning;
        private string _message;
        private string _responseMessage;
        private ICommand _sendCommand;
        private CommentConfig _commentConfig;

        public CommentViewModel(ProgramViewModel programViewModel, ApplicationFunction function,
            IDataService dataService)
        {
            _programViewModel = programViewModel;
            _function = function;
            _dataService = dataService;
        }

        public ProgramViewModel ProgramViewModel
        {
            get { return _programViewModel; }
        }

        public ApplicationFunction ApplicationFunction
        {
            get { return _function; }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set { Set(() => IsRunning, ref _isRunning, value); }
        }

        public string Message
        {
            get { return _message; }
            set { Set(() => Message, ref _message, value); }
        }

        public string ResponseMessage
        {
            get { return _responseMessage; }
            set { Set(() => ResponseMessage, ref _responseMessage, value); }
        }

        public ICommand SendCommand
        {
            get
            {
                // Created once on first read. The command is enabled only while Message is
                // non-empty, but the text actually sent is the command parameter, so the view has
                // to pass the same text as the parameter.
                return _sendCommand ??
                       (_sendCommand =
                           new RelayCommand<string>(SendComment, p => !string.IsNullOrEmpty(Message)));
            }
        }

        public CommentConfig CommentConfig
        {
            get { return _commentConfig; }
            set { Set(() => CommentConfig, ref _commentConfig, value); }
        }

        public async Task GetCommentConfig()
        {
            // The function's Data value selects which comment configuration is fetched.
            CommentConfig = await _dataService.GetAppCommentConfigAsync(_function.Data);
        }

        private async void SendComment(string message)
        {
            IsRunning = true;
            // Cleared first so that a failed send never leaves the previous confirmation on
            // screen.
            ResponseMessage = null;
            try
            {
                if (_commentToken == null || _commentToken.IsExpired)
                {
                    _commentToken = await _dataService.GetSASTokenAsync(_programViewModel.ProgramStartConfig.AppId,
                        SASTokenType.Comment, ApplicationFunction.ApplicationFunctionId);
                }
                // A false result ends the send early: Message is kept so the user can retry, and
                // no confirmation is shown.
                if (!await _dataService.SendMessageToEventHubAsync(_commentToken.SASToken, message))
                {
                    return;
                }
                Message = string.Empty;
                string resultMessage;
                // If the dictionary has no such key, TryGetValue sets resultMessage to null, so
                // the confirmation stays empty even though the send succeeded.
                _programViewModel.AppDictionary.Values.TryGetValue("CommentPage_SendCommentResultMessage",
                    out resultMessage);
                ResponseMessage = resultMessage;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit path, including the early return and a caught exception, so
                // the busy flag is always cleared.
                IsRunning = false;
            }
        }

        public override async void OnStart()
        {
            base.OnStart();
            // When offline, the start only shows the message and skips loading the config; the
            // screen view is tracked either way.
            if (!ConnectivityService.IsConnected)
            {
                await this.ShowNoInternetMessage();
            }
            else
            {
                await GetCommentConfig();
            }

            MobileAnalytics.TrackScreen("CommentPage", _programViewModel.App.AppID,
                ApplicationFunction.ApplicationFunctionId);
        }
    }
}
