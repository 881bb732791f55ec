/*
 * Shows a platform-specific splash image behind a view model taken from the app's locator, and
 * starts that view model whenever the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Helpers;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views 
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InterstitialPage : ContentPage
	{
	    private readonly InterstitialViewModel _viewModel;

		public InterstitialPage ()
		{
            InitializeComponent ();

            this.BackgroundImage = DeviceHelper.OnPlatform<string>("Splash", "@drawable/splash", "SplashScreenImage");

            _viewModel = App.Locator.InterstitialViewModel;

            BindingContext = _viewModel;
        }

	    protected override void OnAppearing()
	    {
	        base.OnAppearing();

	        // This runs on every appearance, not only the first, so returning to this page starts
	        // the view model again.
	        _viewModel.OnStart();
	    }
	}
}
