/*
 * Page that binds to an injected program view model, starts that model every time the page
 * appears, and turns on the gallery's automatic scrolling when the device is connected.
 */
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Helpers;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstScreenPage : HeaderedContentPage
    {
        private readonly ProgramViewModel _viewModel;

        public FirstScreenPage(ProgramViewModel viewModel)
        {
            InitializeComponent();
            Title = AppStrings.GetBackButtonText();

            this._viewModel = viewModel;
            BindingContext = this._viewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Reapplied on every exit, so the title holds the back-button text again whenever the
            // page leaves view.
            this.Title = AppStrings.GetBackButtonText();
        }
        protected override void OnAppearing()
        {
            _viewModel.OnStart();
            // OnStart has already run even when offline; the base call and auto-scrolling happen
            // only while connected.
            if (_viewModel.ConnectivityService.IsConnected)
            {
                base.OnAppearing();
                if (GalleryView != null)
                {
                    GalleryView.IsAutomaticScrollEnabled = true;
                }
            }
        }
    }
}
