/*
 * Drives the start page of one mobile application. It loads the app's start configuration, gallery
 * and design, sets up the audio functions, and turns gallery taps and function selections into
 * navigation, playback or analytics. LoadConfigAsync runs the three loaders in a fixed order,
 * because both the gallery URL and the design list come from ProgramStartConfig. Each loader keeps
 * a value it already has, so it fetches again only while that value is still null. OnStart
 * triggers the load on its first connected start and refreshes AppSettings on every connected
 * start. RefreshAppId fills in a missing app ID from App before any loader uses it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Gallery;
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Extensions;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class ProgramViewModel : BaseViewModel
    {
        private MobileApplication _app;
        private readonly IDataService _dataService;
        private readonly ISystemInfo _systemInfo;
        private readonly IGemiusService _gemiusService;
        private readonly IApplicationSettings _settings;
        private readonly IAudioService _audioService;
        private readonly INativeNavigationService _nativeNavigationService;

        private AppDictionary _appDictionary;
        /// <summary>
        /// Set only after a connected OnStart, so a start without a connection leaves it false and
        /// the next OnStart tries LoadConfigAsync again.
        /// </summary>
        private bool _isAppLoaded;

        private GalleryConfig _programGalleryConfig;
        private AppSettings _appSettings;
        private AppSettings _programStartConfig;
        private DesignConfig _programDesignConfig;

        private RelayCommand<GalleryElement> _activeGalleryItemChangedCommand;

        private RelayCommand<ApplicationFunction> _appFunctionSelectedCommand;

        private RelayCommand<GalleryElement> _openGalleryItemCommand;

        public ProgramViewModel(IDataService dataService, ISystemInfo systemInfo, IGemiusService gemiusService, MobileApplication app, IApplicationSettings settings, AppDictionary appDictionary, IAudioService audioService, INativeNavigationService nativeNavigationService)
        {
            _dataService = dataService;
            _systemInfo = systemInfo;
            _gemiusService = gemiusService;
            _app = app;
            _settings = settings;
            _appDictionary = appDictionary;
            _audioService = audioService;
            _nativeNavigationService = nativeNavigationService;
        }

        public bool IsAppLoaded => _isAppLoaded;

        /// <summary>
        /// Unlike the other properties, setting App raises no change notification.
        /// </summary>
        public MobileApplication App
        {
            get { return _app; }
            set { _app = value; }
        }

        public GalleryConfig ProgramGalleryConfig
        {
            get { return _programGalleryConfig; }
            set { Set(() => ProgramGalleryConfig, ref _programGalleryConfig, value); }
        }

        public async Task GetAppGalleryConfig(string appID = null)
        {
            RefreshAppId(ref appID);

            // Reads the gallery URL from ProgramStartConfig, so GetAppStartConfig must have
            // produced a value first; an existing gallery config is kept and no request is made.
            ProgramGalleryConfig = ProgramGalleryConfig ?? await _dataService.GetGalleryConfig(ProgramStartConfig.GallerySettings.GalleryUrl, _systemInfo.GetDeviceIdiom());
        }

        public AppSettings AppSettings
        {
            get { return _appSettings; }
            set { Set(ref _appSettings, value); }
        }

        public AppSettings ProgramStartConfig
        {
            get { return _programStartConfig; }
            set { Set(() => ProgramStartConfig, ref _programStartConfig, value); }
        }

        public async Task GetAppStartConfig(string appID = null)
        {
            RefreshAppId(ref appID);

            // Fetched only while ProgramStartConfig is null; with no argument the ID comes from
            // App through RefreshAppId.
            ProgramStartConfig = ProgramStartConfig ?? await _dataService.GetStartConfigAsync(appID, true);
        }

        public DesignConfig ProgramDesignConfig
        {
            get { return _programDesignConfig; }
            set { Set(() => ProgramDesignConfig, ref _programDesignConfig, value); }
        }

        public AppDictionary AppDictionary
        {
            get { return _appDictionary; }
            set { Set(() => AppDictionary, ref _appDictionary, value); }
        }

        public RelayCommand<GalleryElement> ActiveGalleryItemChangedCommand => _activeGalleryItemChangedCommand ?? (_activeGalleryItemChangedCommand = new RelayCommand<GalleryElement>(ActiveGalleryItemChanged));

        /// <summary>
        /// Non-audio functions navigate using the start config's AppId together with the function's
        /// ID; audio functions toggle between play and pause.
        /// </summary>
        public RelayCommand<ApplicationFunction> AppFunctionSelectedCommand => _appFunctionSelectedCommand ?? (_appFunctionSelectedCommand = new RelayCommand<ApplicationFunction>(async function =>
        {
            ////Ha null vagy nincs engedélyezve, akkor kilépünk
            if (function == null || !function.IsEnabled)
            {
                return;
            }

            ////function.Function != AppFunctionId.AUDIO -> "Normál" működés
            if (function.Function != AppFunctionId.AUDIO)
            {
                await Navigation.NavigateAsync(this, ProgramStartConfig.AppId, function.ApplicationFunctionId);
                return;
            }

            ////function.Function == AppFunctionId.AUDIO -> Audio function

            var audioFunction = function.AudioFunction;
            if (audioFunction == null || !audioFunction.IsReadyToPlay)
            {
                // A tap that finds the audio function not ready only initializes all audio
                // functions and does not start playback, so a later tap is needed to play.
                InitializeAudioFunctions();
                return;
            }

            if(audioFunction.IsPlaying)
            {
                audioFunction.Pause();
            }
            else
            {
                audioFunction.Play();
            }
        }));

        /// <summary>
        /// Every non-null item is tracked in analytics after the switch, including element types
        /// that no case handles.
        /// </summary>
        public RelayCommand<GalleryElement> OpenGalleryItemCommand => _openGalleryItemCommand ?? (_openGalleryItemCommand = new RelayCommand<GalleryElement>(async galleryItem =>
        {
            if (galleryItem == null)
            {
                return;
            }

            switch (galleryItem.ElementType)
            {
                case ElementType.video:
                    await _nativeNavigationService.NavigateToVideoPage(galleryItem.SourceUrl);
                    break;
                case ElementType.image:
                case ElementType.webview:
                    // Image and webview items share one details page, which receives the current
                    // design and App's ID.
                    Navigation.NavigateTo("GalleryDetailsPage", new GalleryDetailsViewModel(galleryItem, ProgramDesignConfig, App.AppID));
                    break;
                case ElementType.browser:
                    UriService.TryOpenUri(galleryItem.SourceUrl);
                    break;
                case ElementType.appfunction:
                    // For app function items the SourceUrl is passed to navigation as the target.
                    await Navigation.NavigateAsync(this, galleryItem.SourceUrl);
                    break;
            }
            ////Analytics - UserBehaviour
            MobileAnalytics.TrackEvent("UX", "GallerySelected", $"Név: {galleryItem.Text} - Típus: {galleryItem.ElementType}");
        }));

        public async Task GetDesignConfig(string appID = null)
        {
            RefreshAppId(ref appID);

            // Starts from the design cached in settings for this app; without an app ID there is
            // no cache to read.
            DesignConfig appDesign = string.IsNullOrEmpty(appID) ? null : _settings.GetAppDesignById(appID);
            if (ProgramStartConfig != null)
            {
                // Only the design entry whose Version equals Constants.DesignVersion is
                // considered.
                var designSettings = ProgramStartConfig.Designs.FirstOrDefault(o => o.Version == Constants.DesignVersion);
                if (designSettings != null)
                {
                    // Downloads only when nothing is cached or the remote entry is newer: cached
                    // at 10:00 with remote at 11:00 downloads, while equal times keep the cached
                    // design.
                    if (appDesign == null || designSettings.DesignModifiedAt > appDesign.DesignModifiedAt)
                    {
                        appDesign = await _dataService.GetAppDesignConfigAsync(designSettings.DesignURL);
                        if (appDesign != null)
                        {
                            // The remote timestamp is copied onto the downloaded config before
                            // caching, so the next call compares against it and skips the
                            // download.
                            appDesign.DesignModifiedAt = designSettings.DesignModifiedAt;
                            _settings.SetAppDesignById(appID, appDesign);
                        }
                    }
                }

                // Assigned only when a start config exists; otherwise ProgramDesignConfig keeps
                // its previous value.
                ProgramDesignConfig = appDesign;
            }
        }

        /// <summary>
        /// Needs ProgramGalleryConfig loaded; an audio function whose AudioFunction LoadConfigAsync
        /// has not created yet is skipped.
        /// </summary>
        public void InitializeAudioFunctions()
        {
            ////Audio funciók inicializálása
            foreach (var audio in ProgramGalleryConfig.Functions.Where(f => f.Function == AppFunctionId.AUDIO))
            {
                audio.AudioFunction?.Initialize(_audioService, _systemInfo);
            }
        }

        public async Task LoadConfigAsync(string appID = null)
        {
            // IsLoading stays true through all three fetches and the audio setup below.
            IsLoading = true;

            // Order matters: the gallery and design loaders both read ProgramStartConfig, which
            // this call fills.
            await GetAppStartConfig(appID);
            await GetAppGalleryConfig(appID);
            await GetDesignConfig(appID);

            // Needs the gallery config to be non-null; without a design the audio functions get no
            // audio design. A new AudioFunction replaces any earlier one on each call.
            foreach (var audioFunction in ProgramGalleryConfig.Functions.Where(f => f.Function == AppFunctionId.AUDIO))
            {
                audioFunction.AudioDesign = ProgramDesignConfig?.AudioDesign;
                audioFunction.AudioFunction = new AudioFunction(audioFunction);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Invoked through ActiveGalleryItemChangedCommand; items without a GemiusConfig send no
        /// impression.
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

            if (!ConnectivityService.IsConnected)
            {
                // Without a connection nothing is loaded and _isAppLoaded stays false; the screen
                // is still tracked below, with a null prism URL if AppSettings was never loaded.
                await ShowNoInternetMessage();
            }
            else
            {
                //A gémináj setup miatt nem optimális a céges (app nélküli) + publikus oldal konfigjának lekérése.
                //Azonban spórolunk egy plusz hálózati hívással ezzel.
                AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID);

                // AppSettings is fetched again on every connected start, while the app's own
                // configuration loads only once.
                if (!_isAppLoaded)
                {
                    await LoadConfigAsync();
                }

                _isAppLoaded = true;
            }

            ////Analytics - TV2App started
            MobileAnalytics.TrackScreen("FirstScreenPage", App.AppID, 0, true, AppSettings?.GemiusPrismUrl);
        }

        /// <summary>
        /// Rewrites appID only when it is null or empty and App is set, so an explicit ID always
        /// takes precedence.
        /// </summary>
        private void RefreshAppId(ref string appID)
        {
            if (_app != null && string.IsNullOrEmpty(appID))
            {
                appID = _app.AppID;
            }
        }
    }
}
