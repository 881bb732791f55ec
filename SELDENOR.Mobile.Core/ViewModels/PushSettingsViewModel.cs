/*
 * Backs the push settings page. It loads the main app's start config and gallery, restores each
 * application's push switch from the dictionary stored in IApplicationSettings, writes the merged
 * choices back and re-registers with the push service. The stored dictionary maps app IDs, plus
 * one global key, to on/off flags. GetAllPushTags turns the enabled entries of that dictionary
 * into subscription tags. GetGalleryConfig chains into LoadPushNotificationSettings, which always
 * ends in SavePushNotificationSettings, so a first gallery load also refreshes the registration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class PushSettingsViewModel : BaseViewModel
    {
        private readonly IDataService _dataService;
        private readonly IPushNotificationService _notificationService;
        private readonly IApplicationSettings _settings;
        private readonly ISystemInfo _systemInfo;

        private AppSettings _appSettings;
        private GalleryConfig _gallery;
        private UserData _currentUser;
        private ObservableCollection<MobileApplication> _applications;
        /// <summary>
        /// Defaults to on, matching the fallback used when no global key is stored.
        /// </summary>
        private bool _isGlobalPushOn = true;

        public PushSettingsViewModel(IDataService dataService, IPushNotificationService notificationService, IApplicationSettings settings,
            ISystemInfo systemInfo)
        {
            _dataService = dataService;
            _notificationService = notificationService;
            _settings = settings;
            _systemInfo = systemInfo;
        }

        public AppSettings AppSettings
        {
            get { return _appSettings; }
            set { Set(ref _appSettings, value); }
        }

        public string ApplicationVersion => _systemInfo.GetApplicationVersion();

        public GalleryConfig Gallery
        {
            get { return _gallery; }
            set { Set(() => Gallery, ref _gallery, value); }
        }

        public UserData CurrentUser
        {
            get
            {
                // Copies the stored user through the setter on first read, so bindings get a
                // change notification; it stays null while settings has no user.
                if (_currentUser == null && _settings.CurrentUser != null)
                {
                    CurrentUser = _settings.CurrentUser;
                }
                return _currentUser;
            }
            set { Set(ref _currentUser, value); }
        }

        public bool IsGlobalPushOn
        {
            get { return _isGlobalPushOn; }
            set { Set(ref _isGlobalPushOn, value); }
        }

        public ObservableCollection<MobileApplication> Applications
        {
            get { return _applications; }
            set { Set(() => Applications, ref _applications, value); }
        }

        private void InitializeNotificationService()
        {
            // Tags are built from the settings that SavePushNotificationSettings has just stored.
            var tags = GetAllPushTags();

            _notificationService.Init(_settings, CurrentUser?.UserId);
            //Ha bekapcsoltuk, akkor újraregisztrálunk, hogy átrakjuk a tageket
            if (IsGlobalPushOn)
            {
                // Subscribing again replaces the registration's tags with the current set.
                _notificationService.Subscribe(tags);
            }
            //Különben kikapcsoljuk
            else
            {
                _notificationService.Unsubscribe();
            }
        }

        /// <summary>
        /// Example: version 1.2 with stored {News: false, Sport: true} gives version:1.2 and
        /// app:sport. Keys are lower-cased and disabled entries dropped, and the global key itself
        /// also becomes an app: tag when it is on.
        /// </summary>
        public string[] GetAllPushTags()
        {
            var tags = new List<string>()
            {
                $"version:{ApplicationVersion}"
            };

            if (_settings.PushNotifications != null)
            {
                foreach (var notification in _settings.PushNotifications)
                {
                    if (notification.Value)
                    {
                        tags.Add($"app:{notification.Key.ToLower()}");
                    }
                }
            }

            return tags.ToArray();
        }

        public void SavePushNotificationSettings()
        {
            var pushConfig = new Dictionary<string, bool>()
            {
                { "tv2live", IsGlobalPushOn }
            };

            // Falls back to the gallery's application list, so Gallery must be loaded while
            // Applications is still null.
            Applications = Applications ?? new ObservableCollection<MobileApplication>(Gallery.Applications);
            foreach (var galleryItem in Applications)
            {
                if (galleryItem.IsEnabled)
                {
                    // Disabled apps are left out of the stored dictionary; Dictionary.Add throws
                    // if an AppID repeats or equals the global key.
                    pushConfig.Add(galleryItem.AppID, galleryItem.IsPushEnabled);
                }
            }

            _settings.PushNotifications = pushConfig;

            //Regisztráció frissítése
            InitializeNotificationService();
        }

        public void LoadPushNotificationSettings()
        {
            // Expects a non-null dictionary in settings, since ContainsKey is called on it
            // directly.
            var pushConfig = _settings.PushNotifications;

            // The global flag is read from the current key first, then from the "Global" key, and
            // defaults to on.
            if (pushConfig.ContainsKey("tv2live"))
            {
                IsGlobalPushOn = pushConfig["tv2live"];
            }
            else if (pushConfig.ContainsKey("Global"))
            {
                IsGlobalPushOn = pushConfig["Global"];
            }
            else
            {
                IsGlobalPushOn = true;
            }

            foreach (var galleryItem in Gallery.Applications)
            {
                // An app with no stored entry starts with push on exactly when it is enabled.
                galleryItem.IsPushEnabled = pushConfig.ContainsKey(galleryItem.AppID) ? pushConfig[galleryItem.AppID] : galleryItem.IsEnabled;
            }

            Applications = new ObservableCollection<MobileApplication>(Gallery.Applications);

            // Saving at once rewrites the stored dictionary under the current global key and
            // re-registers with the push service.
            SavePushNotificationSettings();
        }

        public async Task GetGalleryConfig()
        {
            if (AppSettings == null)
            {
                AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID);
            }

            if (Gallery == null)
            {
                IsLoading = true;

                Gallery = await _dataService.GetGalleryConfig(AppSettings.GallerySettings.GalleryUrl, _systemInfo.GetDeviceIdiom());

                // Push settings are restored only when a gallery arrived; a null result leaves
                // Gallery null, so the next call retries.
                if (Gallery != null)
                {
                    LoadPushNotificationSettings();
                }

                IsLoading = false;
            }
        }

        public override async void OnStart()
        {
            base.OnStart();

            // Fetched on every start, so GetGalleryConfig finds AppSettings already set and only
            // loads the gallery, and only while the gallery is still null.
            AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID);
            await GetGalleryConfig();
            MobileAnalytics.TrackScreen("PushSettingsPage");
        }
    }
}
