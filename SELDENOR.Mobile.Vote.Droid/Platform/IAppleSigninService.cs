using System.Threading.Tasks;
using Xamarin.AppleSignIn;

namespace SELDENOR.Mobile.Core.Interfaces
{
    /// <summary>
    /// Apple sign-in of the head; the shared code does not use it.
    /// </summary>
    public interface IAppleSigninService
    {
        Task<AppleAccount> LoginAsync();
    }
}
