/*
 * Poll screen bound to the view model that the caller passes in. OnStart runs on each appearance,
 * so its work repeats whenever the page is shown again.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PollPage : HeaderedContentPage
	{
		private readonly PollViewModel _viewModel;

		public PollPage (PollViewModel viewModel)
		{
			InitializeComponent ();
			_viewModel = viewModel;
			BindingContext = _viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnStart();
		}
	}
}
