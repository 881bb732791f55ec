/*
 * Video details screen that builds a new VideoDetailsViewModel for each page from the navigation
 * parameter. The data service comes from App.Locator and the native navigation service from
 * SimpleIoc.Default.
 */
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models.NavigationParameters;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VideoDetailsPage : HeaderedContentPage
	{
		private readonly VideoDetailsViewModel _viewModel;

		public VideoDetailsPage (VideoDetailsPageParameter parameter)
		{
			InitializeComponent ();
			// The parameter must not be null, because its Item and ProgramViewModel are read here.
			_viewModel = new VideoDetailsViewModel(App.Locator.DataService, SimpleIoc.Default.GetInstance<INativeNavigationService>(), parameter.Item, parameter.ProgramViewModel);
			BindingContext = _viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnStart();
		}
	}
}
