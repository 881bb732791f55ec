/*
 * Collects the user's app rating in a form model, sends it with the device platform, the app
 * version and the signed-in user's auth provider, and records the date the rating was given.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using System;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Helpers;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class RatingViewModel : BaseViewModel
    {
        private AppRatingData _ratingData;
        private RelayCommand _sendRatingCommand;
        private readonly IDataService _dataService;
        private readonly IApplicationSettings _applicationSettings;
        private readonly ISystemInfo _systemInfo;

        public RatingViewModel(IDataService dataService, IApplicationSettings applicationSettings, ISystemInfo systemInfo)
        {
            _dataService = dataService;
            _applicationSettings = applicationSettings;
            _systemInfo = systemInfo;
        }

        public AppRatingData RatingData
        {
            // Created on first read so that form bindings always have an object to write into.
            get { return _ratingData ?? (_ratingData = new AppRatingData()); }
            set { Set(() => RatingData, ref _ratingData, value); }
        }

        public RelayCommand SendRatingCommand
        {
            get { return _sendRatingCommand ?? (_sendRatingCommand = new RelayCommand(async () =>
            {
                await SendRatingAsync();
                // Navigates back only after the rating has been sent.
                Navigation.GoBack();
            })); }
        }

        public async Task SendRatingAsync()
        {
            IsLoading = true;
            // The auth provider is null when no user is signed in.
            var rating = new AppRating()
            {
                Platform = _systemInfo.GetDevicePlatform().ToString(),
                Version = _systemInfo.GetApplicationVersion(),
                AuthProvider = _applicationSettings.CurrentUser?.Provider,
                FormData = RatingData,
            };
            await _dataService.SendRatingToEventHubAsync(rating);
            // Stored as the UTC date with the time part dropped, and written only after the send
            // has finished.
            _applicationSettings.RatingDate = DateTime.UtcNow.Date;
            IsLoading = false;
        }

        public override void OnStart()
        {
            base.OnStart();

            MobileAnalytics.TrackScreen("RatingPage");
        }
    }
}
