/*
 * Offers rating in two ways: inside the app, by navigating to the rating page with a fresh view
 * model, or on the platform's store review page, opened through the URI service.
 */
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.ViewModels;
using GalaSoft.MvvmLight.Views;
using System;
using SELDENOR.Mobile.Vote.Helpers;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Platform
{
    /// <summary>
    /// Rating service.
    /// </summary>
    public class RatingService : IRatingService
    {
        private readonly INavigationService _navigation;
        private readonly IUriService _uriService;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SELDENOR.Mobile.Vote.Platform.RatingService"/> class.
        /// </summary>
        /// <param name="navigation">Navigation.</param>
        /// <param name="uriService">Uri service.</param>
        public RatingService(INavigationService navigation, IUriService uriService)
        {
            _navigation = navigation;
            _uriService = uriService;
        }

        /// <summary>
        /// Navigates to rating page.
        /// </summary>
        public void NavigateToRatingPage()
        {
            // A new RatingViewModel is built on each call from the data, settings and system-info
            // services read from App.Locator, so each visit gets its own view model instance.
            _navigation.NavigateTo("RatingPage",
                new RatingViewModel(App.Locator.DataService, App.Locator.Settings, App.Locator.SystemInfo));
        }

        /// <summary>
        /// Navigates to store rating page.
        /// </summary>
		public void NavigateToStoreRatingPage()
		{
			string uriString = null;
            // Each platform has its own store URI scheme. Platforms other than iOS, Android and
            // UWP leave uriString null.
            switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					uriString = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=APP_STORE_ID";
					break;
				case Device.Android:
					uriString = "https://play.google.com/store/apps/details?id=seldenor.mobile.vote";
					break;
				
				case Device.UWP:
					uriString = "ms-windows-store:reviewapp?appid=WINDOWS_STORE_APP_ID";
					break;
			}

			// With the UriService registered in ViewModelLocator, a string that Uri.TryCreate
			// rejects, including null, opens nothing and raises no error.
			_uriService.TryOpenUri(uriString, UriKind.RelativeOrAbsolute);
		}
    }
}
