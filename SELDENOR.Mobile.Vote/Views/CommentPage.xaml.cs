/*
 * Shows a comment page bound to a CommentViewModel, with a back-button title; the view model is
 * set as binding context once and started on each appearance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Helpers;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentPage : HeaderedContentPage
    {
        readonly CommentViewModel _viewModel;
        public CommentPage(CommentViewModel viewModel)
        {
            InitializeComponent();
            Title = AppStrings.GetBackButtonText();
            _viewModel = viewModel;
            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            // Runs every time the page appears, including on return from another page, before the
            // base handler.
            _viewModel.OnStart();
            base.OnAppearing();
        }
    }
}
