/*
 * Signs the user in with one of four social providers, registers the device for that user, and
 * keeps the stored user in app settings. The selected provider's Id is parsed into the mobile
 * service provider enum. The login result is stamped with the age and terms flags, registered,
 * broadcast as a user-changed message and stored as CurrentUser. Setting CurrentUser writes it to
 * settings and refreshes the login-state properties and the logout command. Starting the page
 * loads the main app's start settings, which supply the terms URL.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Microsoft.WindowsAzure.MobileServices;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Messages;
using SELDENOR.Mobile.Core.Models.NavigationParameters;
using GalaSoft.MvvmLight.Messaging;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IDataService _dataService;
        private readonly IApplicationSettings _settings;
        private readonly ISystemInfo _systemInfo;
        private bool _is18;
        private bool _isRunning;
        private UserData _currentUser;
        private bool _isRegisteredUserVisible;
        private AppSettings _appSettings;
        /// <summary>
        /// Each Id must be a member name of MobileServiceAuthenticationProvider, because Login
        /// parses it with Enum.Parse, which throws for any other name.
        /// </summary>
        private readonly IEnumerable<ListItem> _providerListItems = new List<ListItem>
        {
            new ListItem
            {
                Id = "Facebook",
                IconSource = "SELDENOR.Mobile.Vote.Images.Icons.Facebook_Icon.png",
                Title = "Facebook",
                BackgroundColorKey = "FacebookBackgroundColor"
            },
            new ListItem
            {
                Id = "Google",
                IconSource = "SELDENOR.Mobile.Vote.Images.Icons.GooglePlus_Icon.png",
                Title = "Google",
                BackgroundColorKey = "GoogleBackgroundColor"
            },
            new ListItem
            {
                Id = "Twitter",
                IconSource = "SELDENOR.Mobile.Vote.Images.Icons.Twitter_Icon.png",
                Title = "Twitter",
                BackgroundColorKey = "TwitterBackgroundColor"
            },
            new ListItem
            {
                Id = "MicrosoftAccount",
                IconSource = "SELDENOR.Mobile.Vote.Images.Icons.Microsoft_Icon.png",
                Title = "Microsoft",
                BackgroundColorKey = "MicrosoftBackgroundColor"
            }
        };

        private RelayCommand<ListItem> _loginProviderItemSelectedCommand;
        private RelayCommand _logoutCommand;
        private RelayCommand _openTermsCommand;
        /// <summary>
        /// Starts as accepted, so login works unless the user unticks the terms.
        /// </summary>
        private bool _isTnCAccepted = true;

        public LoginViewModel(IDataService dataService, IApplicationSettings settings, ISystemInfo systemInfo)
        {
            _dataService = dataService;
            _settings = settings;
            _systemInfo = systemInfo;
        }

        public IEnumerable<ListItem> ProviderListItems
        {
            get
            {
                // When a stored user's token is close to expiring, only the entry whose Id equals
                // that user's Provider is offered; otherwise all entries are listed.
                if (UserLoggedIn && UserNeedToLogin)
                    return _providerListItems?.Where(o => o?.Id != null && o.Id.Equals(CurrentUser?.Provider));
                return _providerListItems;
            }
        }

        public bool Is18
        {
            get { return _is18; }
            set { base.Set(ref _is18, value); }
        }

        public bool IsTnCAccepted
        {
            get { return _isTnCAccepted; }
            set { base.Set(ref _isTnCAccepted, value); }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set { base.Set(ref _isRunning, value); }
        }

        public UserData CurrentUser
        {
            get
            {
                // Adopts the stored user on first read by going through the setter, which also
                // writes it back to settings and raises the dependent notifications.
                if (_currentUser == null && _settings.CurrentUser != null)
                {
                    CurrentUser = _settings.CurrentUser;
                }
                return _currentUser;
            }
            set
            {
                base.Set(ref _currentUser, value);
                // IsRegisteredUserVisible is derived from CurrentUser, so it is recomputed and
                // notified here.
                base.Set(() => IsRegisteredUserVisible, ref _isRegisteredUserVisible, GetIsRegisteredUserVisible());
                _settings.CurrentUser = value;
                RaisePropertyChanged(() => UserNeedToLogin);
                RaisePropertyChanged(() => UserLoggedIn);
                // Keeps the logout command enabled exactly while a user is present.
                LogoutCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsQA => AppStartRepository.IsQAMode;

        public bool IsRegisteredUserVisible => GetIsRegisteredUserVisible();

        public bool UserNeedToLogin
        {
            get
            {
                if (CurrentUser!=null)
                {
                    var authTokenExpiry = CurrentUser.AuthTokenExpiry;
                    // With no expiry set, no login is needed. Otherwise the token counts as stale
                    // when it expires before now plus the limit: with a limit of 2 hours, a token
                    // expiring in 1 hour forces a login and one expiring in 3 hours does not.
                    return authTokenExpiry != null && authTokenExpiry.GetValueOrDefault() < System.DateTime.UtcNow.AddHours(Constants.AuthTokenExpiryLimit);
                }
                // When there is no user at all, a login is always needed.
                return true; 
            }
        }

        public bool UserLoggedIn => CurrentUser != null;

        public AppSettings AppSettings
        {
            get { return _appSettings; }
            set { base.Set(ref _appSettings, value); }
        }

        public RelayCommand<ListItem> LoginProviderItemSelectedCommand
        {
            get
            {
                return _loginProviderItemSelectedCommand ?? (_loginProviderItemSelectedCommand =
                           new RelayCommand<ListItem>(async selectedItem =>
                           {
                               // The terms check here shows a warning; Login repeats the check
                               // silently for direct callers.
                               if (!IsTnCAccepted)
                               {
                                   await
                                       DialogService.DisplayAlert("Figyelmeztetés",
                                           "A regisztrációhoz el kell fogadnia a felhasználási feltételeket!",
                                           "Vissza");
                               }
                               else if (selectedItem != null)
                               {
                                   await Login(selectedItem.Id.ToString());
                                   // A failed login leaves CurrentUser null, so the page stays
                                   // open. Exceptions from going back are ignored.
                                   if (UserLoggedIn)
                                   {
                                       try
                                       {
                                           Navigation.GoBack();
                                       }
                                       catch (System.Exception)
                                       {
                                       }
                                   }
                               }

                           }));
            }
        }

        public RelayCommand LogoutCommand
        {
            get
            {
                return _logoutCommand ?? (_logoutCommand = new RelayCommand(() =>
                {
                    // Both assignments go through the setter, so settings and the dependent
                    // notifications end up cleared, and the message tells other listeners about
                    // the change.
                    CurrentUser = _dataService.Logout();
                    CurrentUser = null;
                    Messenger.Default.Send(new CurrentUserChangedMessage());
                }, () => CurrentUser != null));
            }
        }

        public RelayCommand OpenTermsCommand
        {
            get
            {
                // The terms page opens with the URL from the loaded start settings, so AppSettings
                // must be set before this runs.
                return _openTermsCommand ??
                       (_openTermsCommand = new RelayCommand(
                           () =>
                               Navigation.NavigateTo("WebViewPage",
                                   new WebViewPageParameter {Source = AppSettings.TermsUrl, Title = "ÁSZF"})));
            }
        }

        public async Task Login(string provider)
        {
            if (!IsTnCAccepted)
            {
                return;
            }

            IsRunning = true;
            // Provider names come from the list Ids; for example, "MicrosoftAccount" maps to the
            // enum member of the same name.
            var selectedProvider = (MobileServiceAuthenticationProvider)System.Enum.Parse(typeof(MobileServiceAuthenticationProvider), provider);
            var user = await _dataService.LoginAsync(selectedProvider);
            // Both flags are copied onto the user, but RegisterUser sends only the age flag to the
            // service.
            if (user != null)
            {
                user.Is18 = Is18;
                user.IsTnCAccepted = IsTnCAccepted;
                await RegisterUser(user);
                Messenger.Default.Send(new CurrentUserChangedMessage());
            }
            // Assigned even when login returned null, which clears any previous user.
            CurrentUser = user;

            IsRunning = false;
        }

        /// <summary>
        /// Without an argument it registers the current user; with no user at all it sends nothing.
        /// The device id sent is the push notification installation id.
        /// </summary>
        public async Task RegisterUser(UserData user = null)
        {
            if (user == null)
            {
                user = CurrentUser;
            }

            if (user != null)
            {

                var applicationData = new ApplicationData
                {
                    DeviceType = _systemInfo.GetDeviceType(),
                    DevicePlatform = _systemInfo.GetDevicePlatform().ToString(),
                    DeviceID = _settings.PushNotificationInstallationId.ToString(),
                    ApplicationID = _systemInfo.GetApplicationName(),
                };

                await _dataService.RegisterUser(applicationData, user.Is18);
            }
        }

        public bool GetIsRegisteredUserVisible()
        {
            // The registered-user panel shows only in QA mode, and only for a user with a
            // non-empty UserId.
            if (IsQA)
            {
                return !string.IsNullOrEmpty(CurrentUser?.UserId);
            }
            else
                return false;
        }

        public override async void OnStart()
        {
            base.OnStart();

            if (!ConnectivityService.IsConnected)
            {
                await ShowNoInternetMessage();
            }
            // Runs even after the offline message, so the start settings are requested on every
            // start.
            AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID, false);

            MobileAnalytics.TrackScreen("LoginPage");
        }
    }
}
