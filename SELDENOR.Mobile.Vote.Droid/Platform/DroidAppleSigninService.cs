/*
 * Registers the Android implementation of IAppleSigninService with the Xamarin.Forms dependency
 * service. Its LoginAsync always completes with a null account, so callers must handle a null
 * result.
 */
using System.Threading.Tasks;
using Android.Content;
using Xamarin.AppleSignIn;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.Platform;

[assembly: Xamarin.Forms.Dependency(typeof(DroidAppleSigninService))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidAppleSigninService : IAppleSigninService
    {
        public async Task<AppleAccount> LoginAsync()
        {
            return null;
        }
    }
}
