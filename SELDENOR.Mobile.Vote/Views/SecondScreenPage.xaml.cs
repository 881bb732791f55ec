using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SecondScreenPage : HeaderedContentPage
	{
		private readonly SecondScreenViewModel _viewModel;

		public SecondScreenPage (SecondScreenViewModel viewModel)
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

		/// <summary>
		/// Stops the live content while the page is away (the view model keeps it during a video
		/// or the rating prompt).
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			_viewModel.Unsubscribe();
		}
	}
}
