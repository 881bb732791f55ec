/*
 * Backs a web view page. It keeps the configured source URL and, on start, publishes a copy with
 * the ownUserId=userId placeholder filled in from the current user, so the view can bind to
 * SourceUrl. The program view model is optional, and IsProgramDependent tells whether one was
 * supplied.
 */
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class WebViewViewModel : BaseViewModel
    {
        #region Private

        private readonly IApplicationSettings _settings;
        private readonly string _originalSource;
        private string _sourceUrl;
        private UserData _currentUser;

        #endregion

        public WebViewViewModel(ProgramViewModel programViewModel, string sourceUrl, IApplicationSettings settings)
        {
            this.ProgramViewModel = programViewModel;
            this._settings = settings;
            this._originalSource = sourceUrl;           
        }

        #region Fields and properties

        public ProgramViewModel ProgramViewModel { get; private set; }

        public bool IsProgramDependent { get { return this.ProgramViewModel != null; } }
		
        public string SourceUrl
        {
            get { return _sourceUrl; }
            private set { Set(ref _sourceUrl, value); }
        }

        public UserData CurrentUser
        {
            get
            {
                // The user is copied from settings the first time one is present and then cached;
                // later changes in settings are not picked up.
                if(_currentUser == null && _settings.CurrentUser != null)
                {
                    _currentUser = _settings.CurrentUser;
                }

                return _currentUser;
            }
        }
		#endregion

        #region Private Methods


        private string PrepareSourceUrl(string sourceUrl)
		{
            try
            {
                string userId = null;
                var userData = this.CurrentUser;

                if (!string.IsNullOrWhiteSpace(userData?.UserId))
                {
                    userId = userData.UserId;
                }

                // A null userId makes ReplaceUserIdInUrl write NotLoggedIn.
                return UrlUtils.ReplaceUserIdInUrl(sourceUrl, userId);
            }
            catch (System.Exception)
            {
                // Any failure falls back to the unmodified source URL.
                return sourceUrl;
            }
		}
		#endregion

        #region Override Methods
        public override void OnStart()
		{
			base.OnStart();
            // SourceUrl stays null until OnStart runs, and setting it here raises PropertyChanged
            // for the view.
            SourceUrl = PrepareSourceUrl(_originalSource);
            
            MobileAnalytics.TrackScreen("WebViewPage");
        }
        #endregion
    }
}
