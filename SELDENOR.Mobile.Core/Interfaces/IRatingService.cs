/*
 * Declares two navigation calls: one to a rating page and one to the store's rating page.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IRatingService
    {
        void NavigateToRatingPage();
        void NavigateToStoreRatingPage();
    }
}
