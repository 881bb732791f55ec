/*
 * Declares one call that turns a byte array and a key string into text.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface ICryptoService
    {
        string Decrypt(byte[] bytes, string cryptoKey);
    }
}
