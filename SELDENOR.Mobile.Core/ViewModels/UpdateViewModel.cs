/*
 * Backs the update screen. On start it loads the start configuration for the main app id into
 * AppSettings. Its download command opens the store page for the current platform through
 * UriService. Data and system services arrive through the constructor, while navigation and
 * dialogs come from the base class.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class UpdateViewModel : BaseViewModel
    {
        private readonly ISystemInfo _systemInfo;
        private readonly IDataService _dataService;
        private AppSettings _appSettings;
        private RelayCommand _downloadPackageCommand;

        public UpdateViewModel(IDataService dataService, ISystemInfo systemInfo)
        {
            this._systemInfo = systemInfo;
            this._dataService = dataService;
        }

        #region Fields and properties

        public AppSettings AppSettings
        {
            get { return _appSettings; }
            set { Set(() => AppSettings, ref _appSettings, value); }
        }

        public RelayCommand DownloadPackageCommand
        {
            get
            {
                // The command is created on first read and reused after that.
                return _downloadPackageCommand ??
                       (_downloadPackageCommand =
                           new RelayCommand(() => UriService.TryOpenUri(GetTargetUrlForPlatform())));
            }
        }

        #endregion

        #region Methods

        private string GetTargetUrlForPlatform()
        {
            string url = string.Empty;

            // Android reuses the rating link from Constants; platforms not listed keep the empty
            // string, which is still passed to TryOpenUri.
            switch (_systemInfo.GetDevicePlatform())
            {
                case DevicePlatform.iOS:
                    url = "https://itunes.apple.com/hu/app/seldenor-live/id<app-store-id>";
                    break;
                case DevicePlatform.Android:
                    url = Constants.AndroidStoreRatingUrl;
                    break;
                case DevicePlatform.WinPhone:
                case DevicePlatform.Windows:
                    url = "ms-windows-store:navigate?appid=<windows-store-app-id>";
                    break;
            }

            return url;
        }

        #endregion

        #region Override methods
        /// <summary>
        /// This is async void, so callers of OnStart do not wait for the config; AppSettings is set
        /// later, and the screen is tracked only after the load completes without throwing.
        /// </summary>
        public async override void OnStart()
        {
            base.OnStart();

            this.AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID, false);			
            MobileAnalytics.TrackScreen("UpdatePage");            
        }

        #endregion
    }
}
