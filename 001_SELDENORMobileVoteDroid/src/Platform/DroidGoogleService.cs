using System;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using Android.OS;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.EventHandlers;

namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    /// <summary>
    /// Google sign-in that starts the sign-in activity and completes a task when the matching
    /// activity result comes back.
    /// </summary>
    public class DroidGoogleService : IGoogleAuthService
    {
        /// <summary>
        /// The request code tells this sign-in result apart from other activity results sent to the
        /// same event.
        /// </summary>
        const int RC_GOOGLE_SIGNIN = 9002;
        GoogleApiClient mGoogleApiClient;
        TaskCompletionSource<GoogleSignInAccount> _signInCompletionSource;

		public DroidGoogleService()
		{
            GoogleSignInOptions gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                                                             .RequestIdToken("YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com")
                                                             .RequestEmail()
                                                             .Build();
            
			mGoogleApiClient = new GoogleApiClient.Builder(MainActivity.Instance)
                                                  .AddApi(Auth.GOOGLE_SIGN_IN_API, gso)
                                                  .Build();

            MainActivity.Instance.ActivityResult += Instance_ActivityResult;
            mGoogleApiClient.Connect();
        }

        public async Task<string> LoginAsync()
        {
            _signInCompletionSource = new TaskCompletionSource<GoogleSignInAccount>();
			var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(mGoogleApiClient);
            MainActivity.Instance.StartActivityForResult(signInIntent, RC_GOOGLE_SIGNIN);
            // The task is completed only on a successful result, so a cancelled or failed sign-in
            // leaves this await waiting.
            return (await _signInCompletionSource.Task).IdToken;
        }

        void Instance_ActivityResult(object sender, ActivityResultEventArgs e)
        {
            if (e.RequestCode == RC_GOOGLE_SIGNIN)
            {
				if (e.Result == Result.Ok)
				{
					GoogleSignInResult result = Auth.GoogleSignInApi.GetSignInResultFromIntent(e.Data);

					if (result.IsSuccess)
					{
                        GoogleSignInAccount accoount = result.SignInAccount;
						_signInCompletionSource.SetResult(accoount);
					}    
				}  
            }
        }
    }
}
