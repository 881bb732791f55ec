using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Data;
using SELDENOR.Mobile.Vote.Helpers;
using SELDENOR.Mobile.Vote.Services;
using SELDENOR.Mobile.Vote.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HierarchicalItemsPage : HeaderedContentPage
    {
        private readonly object _updateLockObject = new object();
        
        public HierarchicalItemsPage()
        {
            // Builds the layout from the compiled markup; named elements stay null until this
            // runs, so touch them only afterwards.
            InitializeComponent();
        }
    }
}
