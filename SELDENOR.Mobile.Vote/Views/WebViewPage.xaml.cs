/*
 * Web view screen that takes its title from the navigation parameter. It builds a fresh
 * WebViewViewModel from the parameter's program view model and source plus the shared settings,
 * and calls OnStart whenever the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Core.Models.NavigationParameters;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebViewPage : HeaderedContentPage
	{
		private readonly WebViewViewModel _viewModel;

		public WebViewPage (WebViewPageParameter parameter)
		{
			InitializeComponent ();
			Title = parameter.Title;
			_viewModel = new WebViewViewModel(parameter.ProgramViewModel, parameter.Source, App.Locator.Settings);
			BindingContext = _viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel.OnStart();
		}
	}
}
