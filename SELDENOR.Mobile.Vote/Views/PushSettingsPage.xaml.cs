using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PushSettingsPage : HeaderedContentPage
	{
		private readonly PushSettingsViewModel _viewModel;

		public PushSettingsPage ()
		{
			InitializeComponent ();
			_viewModel = App.Locator.PushSettingsViewModel;
			BindingContext = _viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnStart();
		}

		/// <summary>
		/// The switches only change the view model; leaving the page sends the settings.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			_viewModel.SavePushNotificationSettings();
		}
	}
}
