/*
 * Declares a cache keyed by URL with four calls. Initialize prepares it, two lookups return a
 * cached file name or bytes, and a save stores bytes with an expiry in seconds.
 */
using System.Threading.Tasks;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IFileCache
    {
        Task Initialize();
        Task<string> GetFileNameAsync(string url);
        Task<byte[]> GetFileAsync(string url);
        Task SaveFileAsync(string url, byte[] data, double expirySeconds);
    }
}
