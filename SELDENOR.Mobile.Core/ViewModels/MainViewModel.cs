/*
 * Backs the app's main screen. OnStart checks connectivity, loads the start configuration, and
 * copies the gallery and application list from the push settings view model; it may then open a
 * configured landing page once. The gallery and menu commands turn a selected element into a
 * navigation and record an analytics event. A current-user-changed message refreshes the cached
 * user, pushes it into the push settings view model and saves those settings. Commands that read
 * AppSettings expect OnStart to have loaded it first.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SELDENOR.Mobile.Core.Extensions;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.Messages;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private readonly IDataService _dataService;
        private readonly ISystemInfo _systemInfo;
        private readonly IGemiusService _gemiusService;
        private readonly IApplicationSettings _settings;
        private readonly IAudioService _audioService;
        private readonly INativeNavigationService _nativeNavigationService;
        private readonly PushSettingsViewModel _pushSettingsViewModel;
        /// <summary>
        /// Set to true only after the landing page has actually been opened. It stops repeat
        /// navigation on later OnStart calls.
        /// </summary>
        private bool _isLandingPageLoaded;

        //kifele bindalt valtozok
        private AppSettings _appSettings;
        private GalleryConfig _gallery;
        private UserData _currentUser;
        private ObservableCollection<MobileApplication> _menuItems;
        private ObservableCollection<MobileApplication> _applications;
        private RelayCommand _loginCommand;
        private RelayCommand _settingsCommand;
        private RelayCommand<GalleryElement> _openGalleryItemCommand;
        private RelayCommand<MobileApplication> _openMenuItemCommand;
        private RelayCommand<GalleryElement> _activeGalleryItemChangedCommand;

        public MainViewModel(IDataService dataService, ISystemInfo systemInfo,
        IGemiusService gemiusService,PushSettingsViewModel pushSettingsViewModel, IApplicationSettings settings, IAudioService audioService, INativeNavigationService nativeNavigationService)
        {
            _dataService = dataService;
            _systemInfo = systemInfo;
            _gemiusService = gemiusService;
            _settings = settings;
            _audioService = audioService;
            _nativeNavigationService = nativeNavigationService;
            _pushSettingsViewModel = pushSettingsViewModel;

            // Registering in the constructor means login and logout messages are handled even
            // before OnStart has run.
            Messenger.Default.Register<CurrentUserChangedMessage>(this, OnUserChanged);
        }

        public string ApplicationName
        {
            get { return _systemInfo.GetApplicationName(); }
        }

        public string ApplicationVersion
        {
            get { return _systemInfo.GetApplicationVersion(); }
        }

        public AppSettings AppSettings
        {
            get { return _appSettings; }
            set { Set(ref _appSettings, value); }
        }

        public GalleryConfig Gallery
        {
            get { return _gallery; }
            set { Set(() => Gallery, ref _gallery, value); }
        }

        public bool IsQA
        {
            get
            {
                return AppStartRepository.IsQAMode;
            }
        }

        public bool UserNeedToLogin
        {
            get
            {
                // True when there is no user, or when the token expires within the limit counted
                // from now. With a limit of 24 hours, a token expiring 10 hours from now is
                // earlier than now plus 24 hours, so a new login is required.
                return (CurrentUser == null) || (CurrentUser.AuthTokenExpiry < DateTime.UtcNow.AddHours(Constants.AuthTokenExpiryLimit));
            }
        }

        public bool UserLoggedIn
        {
            get
            {
                // This checks only for a user, so a user with an expired token still counts as
                // logged in. OnStart combines this with UserNeedToLogin to warn such users.
                return CurrentUser != null;
            }
        }

        public UserData CurrentUser
        {
            get
            {
                // On first read, the user is filled lazily from settings. After that the cached
                // value wins until OnUserChanged reassigns it, so later changes in settings are
                // not seen here.
                if (_currentUser == null && _settings.CurrentUser != null)
                {
                    CurrentUser = _settings.CurrentUser;
                }
                return _currentUser;
            }
            set { Set(ref _currentUser, value); }
        }

        public ObservableCollection<MobileApplication> MenuItems
        {
            get { return _menuItems; }
            set { Set(() => MenuItems, ref _menuItems, value); }
        }

        public ObservableCollection<MobileApplication> Applications
        {
            get { return _applications; }
            set { Set(()=>Applications, ref _applications, value); }
        }

        public RelayCommand LoginCommand
        {
            get
            {
                // Each command is created once on first access and then reused. Bindings therefore
                // always see the same instance.
                return _loginCommand ?? (_loginCommand = new RelayCommand(() =>
                {
                    Navigation.NavigateTo("LoginPage");
                }));
            }
        }

        public RelayCommand SettingsCommand
        {
            get
            {
                return _settingsCommand ?? (_settingsCommand = new RelayCommand(() =>
                {
                    Navigation.NavigateTo("SettingsPage");
                }));
            }
        }

        public RelayCommand<GalleryElement> OpenGalleryItemCommand
        {
            get
            {
                return _openGalleryItemCommand ?? (_openGalleryItemCommand = new RelayCommand<GalleryElement>(
                async (galleryItem) =>
                {
                    if (galleryItem == null)
                    {
                        return;
                    }

                    // Video opens a native player, and image or webview opens the details page
                    // using the loaded AppId. Browser opens the URL externally as an absolute URI.
                    // Appfunction navigates to a program view model with no selected application
                    // and passes the URL as its parameter. Any other type navigates nowhere, but
                    // the analytics event below is still recorded.
                    switch (galleryItem.ElementType)
                    {
                        case ElementType.video:
                            await _nativeNavigationService.NavigateToVideoPage(galleryItem.SourceUrl);
                            break;
                        case ElementType.image:
                        case ElementType.webview:
                            Navigation.NavigateTo("GalleryDetailsPage", new GalleryDetailsViewModel(galleryItem, null, AppSettings.AppId));
                            break;
                        case ElementType.browser:
                            UriService.TryOpenUri(galleryItem.SourceUrl, UriKind.Absolute);
                            break;
                        case ElementType.appfunction:
                            await Navigation.NavigateAsync(new ProgramViewModel(_dataService, _systemInfo, _gemiusService, null, _settings, AppSettings.AppDictionary, _audioService, _nativeNavigationService), galleryItem.SourceUrl);
                            break;
                    }

                    MobileAnalytics.TrackEvent("UX", "GallerySelected", string.Format ("Név: {0} - Típus: {1}", galleryItem.Text, galleryItem.ElementType), 0);
                }));
            }
        }

        public RelayCommand<MobileApplication> OpenMenuItemCommand
        {
            get
            {
                return _openMenuItemCommand ?? (_openMenuItemCommand = new RelayCommand<MobileApplication>(
                (selected) =>
                {
                    // The argument is not checked for null here. Disabled items are ignored
                    // silently and are not tracked.
                    if (!selected.IsEnabled)
                    {
                        return;
                    }

                    Navigation.NavigateTo("FirstScreenPage", new ProgramViewModel(_dataService, _systemInfo, _gemiusService, selected, _settings, AppSettings.AppDictionary, _audioService, _nativeNavigationService));
                    // The analytics app name is set only after navigation has been started for an
                    // enabled item.
                    MobileAnalytics.SetAppName(selected.AppID);
                }));
            }
        }

        public RelayCommand<GalleryElement> ActiveGalleryItemChangedCommand
        {
            get
            {
                return _activeGalleryItemChangedCommand ?? (_activeGalleryItemChangedCommand = new RelayCommand<GalleryElement>(ActiveGalleryItemChanged));
            }
        }

        /// <summary>
        /// This is async void, so failures from the impression call are not returned to the
        /// command. Elements without a tracking config are skipped.
        /// </summary>
        private async void ActiveGalleryItemChanged(GalleryElement galleryElement)
        {
            if (galleryElement?.GemiusConfig != null)
            {
                await _gemiusService.SendImpressionAsync(galleryElement.GemiusConfig.Impression);
            }
        }

        public override async void OnStart()
        {
            base.OnStart();

            // Without a connection the method returns after the alert. AppSettings then stays
            // unloaded, and the gallery, landing page and tracking steps below do not run.
            if(!ConnectivityService.IsConnected)
            {
                await DialogService.DisplayAlert("Figyelmeztetés", "Internet kapcsolat szükséges az alkalmazás futtatásához. Kérem ellenőrizze beállításait!", "OK");
                return;
            }

            // The start configuration is fetched before IsLoading is raised, so the loading flag
            // covers only the gallery fetch below.
            AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID, false);

            IsLoading = true;

            // The gallery and applications are loaded through the push settings view model and
            // then copied. That view model remains the source of this data.
            await _pushSettingsViewModel.GetGalleryConfig();
            Gallery = _pushSettingsViewModel.Gallery;
            Applications = _pushSettingsViewModel.Applications;

            IsLoading = false;

            // The check here and the one inside NavigateToLandingPageAsync both rely on the same
            // flag.
            if (!_isLandingPageLoaded)
            {
                await NavigateToLandingPageAsync();
            }

            try
            {
                _audioService?.Stop();
            }
            catch
            {
                //stop a generic exception, due to fact that Ios throws exception if the service not enabled
            }            

            // This warns a user who has a stored account but whose token is inside the expiry
            // limit. The warning is shown before the screen is tracked.
            if (UserLoggedIn && UserNeedToLogin)
            {
                await DialogService.DisplayAlert("Figyelmeztetés", "Időnként meg kell erősítened a fiókodhoz való hozzáférést. Kérlek a következő oldalon jelentkezz be ismét az alkalmazásba!", "OK");
            }

            MobileAnalytics.TrackScreen("GalleryPage", true, AppSettings.GemiusPrismUrl);
        }

        public async Task NavigateToLandingPageAsync()
        {
            // The method is public, so it guards itself against a second landing navigation.
            if (_isLandingPageLoaded)
            {
                return;
            }

            var landingPage = AppSettings.LandingPage;

            // The landing page needs a logged-in user and a non-empty address. Otherwise the flag
            // stays false, so a later call can still open it once the user logs in.
            if (UserLoggedIn && !string.IsNullOrEmpty(landingPage))
            {
                await Navigation.NavigateAsync(new ProgramViewModel(_dataService, _systemInfo, _gemiusService, null, _settings, AppSettings.AppDictionary, _audioService, _nativeNavigationService), landingPage);
                await DialogService.DisplayAlert("Figyelem!", AppSettings.LandingPageMessage, "OK");
                // The flag is set only after both the navigation and the message have completed.
                _isLandingPageLoaded = true;
            }
        }

        private void OnUserChanged(CurrentUserChangedMessage message)
        {
            // This runs before the save below, so the saved settings include the enabled global
            // push flag.
            _pushSettingsViewModel.IsGlobalPushOn = true; // this will set all push tags to 1

            // The user read from settings is cached in both view models, so it is read again after
            // a login or logout.
            CurrentUser = _settings.CurrentUser;
            _pushSettingsViewModel.CurrentUser = CurrentUser;

            // The save happens after the user is copied, so the settings are stored for the new
            // user.
            _pushSettingsViewModel.SavePushNotificationSettings();

            // Both properties are derived from CurrentUser and have no setters. They need explicit
            // notifications so bindings re-evaluate after a login or logout.
            RaisePropertyChanged(() => UserNeedToLogin);
            RaisePropertyChanged(() => UserLoggedIn);
        }
    }
}
