/*
 * Declares SharePhoto, which takes image bytes and an optional hashtag and returns a bool.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IShareService
    {
        bool SharePhoto(byte[] data, string hashtag = null);
    }
}
