/*
 * Declares one Initialize call that takes a page name.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface INavigationInitializer
    {
        void Initialize(string pageName);
    }
}
