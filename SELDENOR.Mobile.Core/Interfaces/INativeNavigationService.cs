/*
 * Declares navigation to a named view with an optional string parameter, and to a video page by
 * url.
 */
using System.Threading.Tasks;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface INativeNavigationService
    {
        void Navigate(string viewName, string parameter = null);
        Task NavigateToVideoPage(string url);
    }
}
