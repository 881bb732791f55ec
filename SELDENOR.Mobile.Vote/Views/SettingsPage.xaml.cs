/*
 * Settings screen that binds to the locator-owned SettingsViewModel, so every SettingsPage shares
 * one source. It calls OnStart whenever the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : HeaderedContentPage
	{
		private readonly SettingsViewModel _viewModel;

		public SettingsPage ()
		{
			InitializeComponent ();
			_viewModel = App.Locator.SettingsViewModel;
			BindingContext = _viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnStart();
		}
	}
}
