/*
 * Shows a page bound to the about view model taken from App.Locator, and calls that model's
 * OnStart each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Essentials;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : HeaderedContentPage
	{
		private readonly AboutViewModel _viewModel;

		public AboutPage ()
		{
			InitializeComponent ();
			// The model comes from the shared locator rather than being created here.
			_viewModel = App.Locator.AboutViewModel;
			BindingContext = _viewModel;
        }

		protected override void OnAppearing() 
		{
			base.OnAppearing();

			// Runs on every appearance, not just the first.
			_viewModel.OnStart();
        }
    }
}
