/*
 * Declares a Facebook login that returns a string, and an asynchronous logout.
 */
using System.Threading.Tasks;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IFacebookAuthService
    {
        Task<string> LoginAsync();
        Task LogoutAsync();
    }
}
