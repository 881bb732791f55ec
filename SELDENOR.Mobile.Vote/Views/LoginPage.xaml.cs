/*
 * Login screen that takes its view model from the shared App.Locator rather than from a
 * constructor argument. It binds to that view model and calls OnStart on every appearance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : HeaderedContentPage
	{
		private readonly LoginViewModel _viewModel;

		public LoginPage ()
		{
			InitializeComponent ();
			_viewModel = App.Locator.LoginViewModel;
			BindingContext = _viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnStart();
		}
	}
}
