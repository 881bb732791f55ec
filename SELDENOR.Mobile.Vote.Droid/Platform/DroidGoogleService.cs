/*
 * Signs in with Google on Android and returns the account's ID token. The constructor requests an
 * ID token and email for the web client, builds and connects the API client, and listens for the
 * main activity's results. LoginAsync creates a completion source and starts the sign-in activity
 * with a request code. It then waits until Instance_ActivityResult completes the source with the
 * account, a cancellation or an exception.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.OS;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Vote.Droid.EventHandlers;
using SELDENOR.Mobile.Vote.Droid.Platform;
using GoogleApiClient = Android.Gms.Common.Apis.GoogleApiClient;

[assembly: Dependency(typeof(DroidGoogleService))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidGoogleService : IGoogleAuthService
    {
        public DroidGoogleService()
        {
            string webClientId = "GOOGLE_WEB_CLIENT_ID_PLACEHOLDER.apps.googleusercontent.com";
            var gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                .RequestIdToken(webClientId)
                . RequestEmail()
                .Build();
            mGoogleApiClient = new GoogleApiClient.Builder(MainActivity.Instance)
                .AddApi(Auth.GOOGLE_SIGN_IN_API, gso)
                .Build();
            MainActivity.Instance.ActivityResult += Instance_ActivityResult;
            mGoogleApiClient.Connect();
        }

        /// <summary>
        /// Only RC_GOOGLE_SIGNIN is used, both to start the sign-in activity and to match its
        /// result.
        /// </summary>
        private const int RC_GOOGLE_SIGNIN = 9002;
        private const int RC_SIGN_IN = 9001;

        private GoogleApiClient mGoogleApiClient;
        private TaskCompletionSource<GoogleSignInAccount> _signInCompletionSource;

        public async Task<string> LoginAsync()
        {
            _signInCompletionSource = new TaskCompletionSource<GoogleSignInAccount>();
            var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(mGoogleApiClient);
            MainActivity.Instance.StartActivityForResult(signInIntent, RC_GOOGLE_SIGNIN);

            // Because of ConfigureAwait(false), the continuation may run off the UI thread. A
            // cancelled source throws TaskCanceledException here.
            var result = await _signInCompletionSource.Task.ConfigureAwait(false);

            return result.IdToken;
        }
        private void Instance_ActivityResult(object sender, ActivityResultEventArgs e)
        {

            // Results with other request codes are ignored, because other services listen on the
            // same activity event.
            if (e.RequestCode == RC_GOOGLE_SIGNIN)
            {
                try
                {
                    GoogleSignInResult result = Auth.GoogleSignInApi.GetSignInResultFromIntent(e.Data);
                    // A null or unsuccessful result counts as a cancellation, not an error.
                    if (result != null && result.IsSuccess)
                    {
                        GoogleSignInAccount account = result.SignInAccount;
                        _signInCompletionSource.SetResult(account);

                    }
                    else
                    {
                        _signInCompletionSource.SetCanceled();
                    }
                }
                catch (Exception ex)
                {
                    _signInCompletionSource.SetException(ex);
                }
            }
        }
    }
}
