/*
 * Adds no members of its own; it names a Facebook-specific IShareService that offers SharePhoto.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IFacebookShareService : IShareService
    {
    }
}
