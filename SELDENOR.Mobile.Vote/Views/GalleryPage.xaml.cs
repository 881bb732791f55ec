/*
 * Shows the gallery screen bound to the shared MainViewModel taken from App.Locator. Each time the
 * page appears it starts the gallery's automatic scrolling, recenters the logo after a short delay
 * and adds a QA toolbar item once. When connected, it also shows any pending push notification
 * text and calls the view model's OnStart. Scrolling stops again when the page disappears.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SELDENOR.Mobile.Core.ViewModels;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Helpers;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryPage : HeaderedContentPage
    {
        private readonly MainViewModel _viewModel;

        public GalleryPage()
        {
            InitializeComponent();
            _viewModel = App.Locator.MainViewModel;
            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //hack for adjusting the logo to center
            Task.Delay(500).ContinueWith(t =>
            {
                // Runs in a continuation about 500 ms after the page appears.
                SetLogoMarginsToAlignCenter();
            }).ConfigureAwait(false);

            if (GalleryView != null)
                GalleryView.IsAutomaticScrollEnabled = true;

            EnableQAFunctions();

            //Display notification message if have any
            if (_viewModel.ConnectivityService.IsConnected)
            {
                var app = Xamarin.Forms.Application.Current as App;
                if (app?.PushNotificationText != null)
                {
                    var pushText = app.PushNotificationText;
                    // The text is cleared before the alert, so a later appearance shows it only
                    // once.
                    app.PushNotificationText = null;
                    _viewModel.DialogService.DisplayAlert("SELDENOR Live", pushText, "OK");
                }
                // When offline, OnStart is skipped and any pending text stays stored.
                _viewModel.OnStart();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Stops scrolling while the page is hidden; OnAppearing turns it back on.
            if (GalleryView != null)
                GalleryView.IsAutomaticScrollEnabled = false;
        }

        private void EnableQAFunctions()
        {
            string qaButtonText = "kilép";

            string imageName = DeviceHelper.OnPlatform("login.png", "login.png", "Assets/Images/Login.png");

            //find if already added
            var logoutButton = ToolbarItems.FirstOrDefault(o => o.Text == qaButtonText);

            // Matching on the button text keeps repeated appearances from adding duplicate items.
            if (logoutButton != null) return;

            //create bar button for login and logout
            logoutButton = new ToolbarItem(qaButtonText, imageName, () => { _viewModel.LoginCommand.Execute(null); }, ToolbarItemOrder.Primary, ToolbarItems.Count);

            // The item is built every time but added only in QA mode, at the end of the current
            // toolbar.
            if (_viewModel.IsQA)
                ToolbarItems.Add(logoutButton);
        }
    }
}
