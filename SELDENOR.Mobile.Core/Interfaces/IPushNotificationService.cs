/*
 * Declares push setup from settings and an optional user SID, followed by tag subscribe and
 * unsubscribe calls.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IPushNotificationService
    {
        void Init(IApplicationSettings settings, string userSID = null);
        void Subscribe(string[] tags = null);
        void Unsubscribe();
    }
}
