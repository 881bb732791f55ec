/*
 * Carries no data; receivers can tell it apart from other messages only by its type.
 */
namespace SELDENOR.Mobile.Core.Models.Messages
{
    public class CurrentUserChangedMessage
    {
    }
}
