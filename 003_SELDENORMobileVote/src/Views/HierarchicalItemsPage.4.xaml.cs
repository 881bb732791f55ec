using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HierarchicalItemsPage : HeaderedContentPage
    {
    }
}
