/*
 * Builds the first page from a page name and passes it to App.CreateNavigationPage as the root.
 */
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Views;

namespace SELDENOR.Mobile.Vote.Platform
{
    public class NavigationInitializer : INavigationInitializer
   {
        public void Initialize(string pageName)
        {
            Xamarin.Forms.Page newMainPage = null;
            
            // Only "UpdatePage" and "GalleryPage" are matched. Any other name leaves newMainPage
            // null, and that null is passed on.
            switch (pageName)
            {
                case "UpdatePage":
                    newMainPage = new SELDENOR.Mobile.Vote.Views.UpdatePage();
                    break;
                case "GalleryPage":
                    newMainPage = new SELDENOR.Mobile.Vote.Views.GalleryPage();
                    break;
            }
            Vote.App.CreateNavigationPage(newMainPage);
        }
    }
}
