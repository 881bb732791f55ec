/*
 * Declares one asynchronous Google login that returns a string.
 */
using System.Threading.Tasks;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IGoogleAuthService
    {
        Task<string> LoginAsync();
    }
}
