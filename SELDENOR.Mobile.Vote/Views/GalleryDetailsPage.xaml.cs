/*
 * Hosts the gallery details screen for a view model handed in by the caller. The page binds to
 * that view model and calls its OnStart after the base handler, each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Helpers;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GalleryDetailsPage : HeaderedContentPage
	{
		private readonly GalleryDetailsViewModel _viewModel;

		public GalleryDetailsPage (GalleryDetailsViewModel viewModel)
		{
			InitializeComponent ();
			Title = AppStrings.GetBackButtonText();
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
