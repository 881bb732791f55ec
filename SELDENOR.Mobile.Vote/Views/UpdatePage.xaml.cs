/*
 * Update screen that takes its view model from App.Locator and binds to it. It calls the view
 * model's OnStart each time the page comes into view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UpdatePage : HeaderedContentPage
	{
		private readonly UpdateViewModel _viewModel;

		public UpdatePage ()
		{
			InitializeComponent ();
			_viewModel = App.Locator.UpdateViewModel;
			BindingContext = _viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnStart();
		}
	}
}
