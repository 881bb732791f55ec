/*
 * Runs the startup sequence. It fetches the main app's start settings, refreshes the cached text
 * dictionary when the server copy is newer, and shows the interstitial for its configured time. It
 * then sets the root page to either the update page or the gallery. Loading the settings also
 * broadcasts a settings-loaded message that this instance itself listens to; once the device is
 * online, that handler records the app name and version for analytics. The settings are fetched
 * once per instance, and later starts reuse them but repeat the rest of the sequence.
 */
using System;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models.Config;
using GalaSoft.MvvmLight.Messaging;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class InterstitialViewModel : BaseViewModel
    {
        private bool _settingsLoaded;
        private readonly INavigationInitializer _navigationInitializer;
        private readonly IDataService _dataService;
        private readonly IApplicationSettings _settings;
        private readonly ISystemInfo _systemInfo;
        private AppSettings _appSettings;
        private bool _isInterstitialVisible;

        public InterstitialViewModel(INavigationInitializer navigationInitializer, IDataService dataService, IApplicationSettings settings, ISystemInfo systemInfo)
        {
            _dataService = dataService;
            _settings = settings;
            _systemInfo = systemInfo;
            _navigationInitializer = navigationInitializer;
            // Stays registered until a handler run finds the device online, so a run made while
            // offline is retried on the next broadcast.
            Messenger.Default.Register<Models.Messages.SettingsLoadedMessage>(this, message => OnSettingsLoaded());
        }

        public AppSettings AppSettings
        {
            get { return _appSettings; }
            set { Set(() => AppSettings, ref _appSettings, value); }
        }

        public bool IsInterstitialVisible
        {
            get { return _isInterstitialVisible; }
            set { Set(ref _isInterstitialVisible, value); }
        }

        public string ApplicationVersion => _systemInfo.GetApplicationVersion();

        /// <summary>
        /// Compares parsed versions field by field, so 1.10.0 counts as newer than 1.9.0. For
        /// example, a current 1.2.0 against a minimum of 1.3 gives true. If either string fails to
        /// parse, no update is required.
        /// </summary>
        public bool IsUpdateRequired()
        {
            Version currentVersion;

            if (Version.TryParse(ApplicationVersion, out currentVersion))
            {
                Version minimumVersion;
                if (Version.TryParse(AppSettings.MinimumVersion, out minimumVersion))
                {
                    return currentVersion < minimumVersion;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same rule against ActualVersion; a result of true here only leads to the
        /// optional notice.
        /// </summary>
        public bool IsUpdateAvailable()
        {
            Version currentVersion;

            if (Version.TryParse(ApplicationVersion, out currentVersion))
            {
                Version actualVersion;
                if (Version.TryParse(AppSettings.ActualVersion, out actualVersion))
                {
                    return currentVersion < actualVersion;
                }
            }
            return false;
        }

        private async Task ShowInterstitial()
        {
            IsInterstitialVisible = true;
            // TTL is read in seconds and converted to milliseconds, so a TTL of 5 keeps the
            // interstitial visible for 5000 ms before the next page is chosen.
            await Task.Delay(int.Parse(AppSettings.AdvertisementSettings.Interstitial.TTL.ToString()) * 1000);
            IsInterstitialVisible = false;
            if (IsUpdateRequired())
            {
                _navigationInitializer.Initialize("UpdatePage");
            }
            else
            {
                _navigationInitializer.Initialize("GalleryPage");
                string message;
                // The notice appears only when a newer version exists and the dictionary has a
                // text for it.
                if (IsUpdateAvailable() && AppSettings.AppDictionary.Values.TryGetValue("ActualVersionMessage",
                    out message))
                {
                    await DialogService.DisplayAlert("Figyelmeztetés", message, "OK");
                }
            }
        }

        private async Task GetAppDictionaryAsync()
        {
            var appDictionary = _settings.GetAppDictionary();
            // Downloads only when the server's dictionary is newer than the cached one. A null
            // download keeps the cached copy and its timestamp, so the next start tries again.
            if (AppSettings.DictionaryModifiedAt > appDictionary.DictionaryModifiedAt)
            {
                IsLoading = true;
                var dictionary = await _dataService.GetAppDictionaryAsync(AppSettings.DictionaryUrl);
                if (dictionary != null)
                {
                    appDictionary = new AppDictionary
                    {
                        DictionaryModifiedAt = AppSettings.DictionaryModifiedAt,
                        Values = dictionary
                    };
                    _settings.SetAppDictionary(appDictionary);
                }
                IsLoading = false;
            }
            // Assigned even when nothing was downloaded. This changes a property of AppSettings
            // instead of replacing the object, so the change notification has to be raised by
            // hand.
            AppSettings.AppDictionary = appDictionary;
            RaisePropertyChanged(() => AppSettings);
        }

        private async Task GetSettings()
        {

            if (!_settingsLoaded)
            {
                IsLoading = true;
                AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID, true);
                _settingsLoaded = true;

                IsLoading = false;
            }

            if (AppSettings != null)
            {
                Messenger.Default.Send(new Models.Messages.SettingsLoadedMessage(AppSettings.GAUpdateSec));
                MobileAnalytics.TrackScreen("InterstitialPage");
                await GetAppDictionaryAsync();
                await ShowInterstitial();
            }

        }

        private async void OnSettingsLoaded()
        {
            if (!ConnectivityService.IsConnected)
            {
                await DialogService.DisplayAlert("Figyelmeztetés", "Internet kapcsolat szükséges az alkalmazás futtatásához. Kérem ellenőrizze beállításait!", "OK");
            }
            else
            {
                MobileAnalytics.SetAppName(_systemInfo.GetApplicationName());
                MobileAnalytics.SetAppVersion(_systemInfo.GetApplicationVersion());
                Messenger.Default.Unregister<Models.Messages.SettingsLoadedMessage>(this);
            }

        }

        public override async void OnStart()
        {
            base.OnStart();

            await GetSettings();
        }
    }
}
