/*
 * Declares two asynchronous reporting calls: an audience entry by url, action and item, and an
 * impression for a url.
 */
using System.Threading.Tasks;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IGemiusService
    {
        Task SendAudienceAsync(string url, string action, string item);
        Task SendImpressionAsync(string url);
    }
}
