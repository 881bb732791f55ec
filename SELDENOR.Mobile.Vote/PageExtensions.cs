/*
 * Extension helpers for Xamarin.Forms navigation check whether a page is on its modal stack, close
 * it from the matching stack, and reach pages through the app's main page. CloseCurrentPage falls
 * back to IsModal when no mode is passed, and the last three methods ignore their page argument.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
    public static class PageExtensions
    {
        public static bool IsModal(this Page page)
        {
            bool result = false;

            for (int i = 0; i < page.Navigation.ModalStack.Count; i++)
            {
                if (page == page.Navigation.ModalStack[i])
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        // Close page method for extension
        public static async Task CloseCurrentPage(this Page page, bool? modal = null)
        {
            bool isModal = false;

            if (modal.HasValue)
            {
                isModal = modal.Value;
            }
            else
            {
                isModal = page.IsModal();
            }

            // At most one branch pops, chosen by isModal; an empty stack leaves everything
            // unchanged.
            if (page.Navigation.ModalStack.Count > 0 & isModal)
            {
                await page.Navigation.PopModalAsync();

            }
            if (page.Navigation.NavigationStack.Count > 0 && !isModal)
            {
                await page.Navigation.PopAsync();
            }
        }

        public static Page MostRecentPage(this Page page)
        {
            // Requires MainPage to be a MasterDetailPage whose Detail is a NavigationPage, or the
            // casts throw.
            return ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
        }

        public static Page RootPage(this Page page)
        {
            return ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).RootPage;
        }

        public static NavigationPage NavigationRootPage(this Page page)
        {
            // Yields null when MainPage is not a NavigationPage.
            return Application.Current.MainPage as NavigationPage;
        }
    }
}
