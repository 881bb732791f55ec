/*
 * Handles Facebook login and photo sharing on Android. The constructor creates a login button with
 * read permissions and connects its callback to a completion source. It also forwards the main
 * activity's results to the SDK callback manager, which is what completes a login. LoginAsync uses
 * an existing access token when there is one. Otherwise it clicks the button and waits for the
 * callback's success, cancel or error. SharePhoto builds photo content with a hashtag and opens
 * the share dialog.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.EventHandlers;
using SELDENOR.Mobile.Vote.Droid.Platform;
using TaskCanceledException = System.Threading.Tasks.TaskCanceledException;
using Object = Java.Lang.Object;

[assembly: Xamarin.Forms.Dependency(typeof(DroidFacebookService))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidFacebookService : IFacebookAuthService, IFacebookShareService, IShareService
    {
        /// <summary>
        /// Read permissions set on the login button; birthday access is the only one requested.
        /// </summary>
        private readonly string[] Permissions =
        {
            "user_birthday"
        };

        public DroidFacebookService()
        {
            FacebookSdk.ApplicationId = "FACEBOOK_APP_ID_PLACEHOLDER";
            FacebookSdk.ApplicationName = "SELDENOR Live";

            _loginButton = new LoginButton(MainActivity.Instance);
            _loginButton.SetReadPermissions(Permissions);

            _callbackManager = CallbackManagerFactory.Create();
            _loginCallback = new FacebookCallback<LoginResult>();

            // Each callback outcome completes the source created by the latest LoginAsync call.
            // Cancel makes the awaiting call throw TaskCanceledException.
            _loginCallback.Cancel += () => _loginCompletionSource.SetCanceled();
            _loginCallback.Error += exception => _loginCompletionSource.SetException(exception);
            _loginCallback.Success += result => _loginCompletionSource.SetResult(result);

            _loginButton.RegisterCallback(_callbackManager, _loginCallback);
            // Without forwarding activity results to the callback manager, the login callback
            // never fires and LoginAsync would wait forever.
            MainActivity.Instance.ActivityResult += OnActivityResult;
        }

        private readonly LoginButton _loginButton;
        private readonly ICallbackManager _callbackManager;
        private readonly FacebookCallback<LoginResult> _loginCallback;
        private TaskCompletionSource<LoginResult> _loginCompletionSource;

        private void OnActivityResult(object sender, ActivityResultEventArgs e)
        {
            _callbackManager.OnActivityResult(e.RequestCode, (int)e.Result, e.Data);
        }

        public async Task<string> LoginAsync()
        {
            AccessToken accessToken = null;
            try
            {
                // A new source for each call, created before the click, so the callback completes
                // the task this call awaits.
                _loginCompletionSource = new TaskCompletionSource<LoginResult>();
                accessToken = AccessToken.CurrentAccessToken;
                // An existing token skips the login screen and returns at once.
                if (accessToken == null)
                {
                    _loginButton.PerformClick();
                    var result = await _loginCompletionSource.Task;
                    accessToken = result.AccessToken;
                }
            }
            catch (TaskCanceledException exception)
            {
                // Cancellation reaches the caller, and DroidMobileService turns it into a null
                // user without logging.
                throw exception;
            }
            catch (Exception exception)
            {
                // Any other failure is logged, and because no token was obtained the method
                // returns null.
                MobileAnalytics.TrackHandledException(exception, nameof(DroidFacebookService), nameof(LoginAsync));
            }

            return accessToken?.Token;
        }

        public Task LogoutAsync()
        {
            LoginManager.Instance.LogOut();
            // Logout runs synchronously, so an already completed task is returned.
            return Task.FromResult(true);
        }

        public bool SharePhoto(byte[] data, string hashtag = null)
        {
            if (data == null)
            {
                // Null data returns false before the SDK is touched.
                return false;
            }

            try
            {
                var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                var photo = new SharePhoto.Builder()
                    .SetBitmap(bitmap)
                    .Build();
                // The hashtag always gets a leading '#'. A null hashtag interpolates as empty,
                // giving just "#".
                var htag = new ShareHashtag.Builder()
                    .SetHashtag($"#{hashtag}")
                    .Build() as ShareHashtag;

                // The builder methods return base builder types, so each result is cast back to
                // keep using the photo-content builder.
                var photoContent = new SharePhotoContent.Builder()
                    .AddPhoto(photo) as SharePhotoContent.Builder;
                photoContent = photoContent.SetShareHashtag(htag) as SharePhotoContent.Builder;

                var content = photoContent.Build();
                return ShowDialog(content, ShareDialog.Mode.Automatic);
            }
            catch (Exception exception)
            {
                MobileAnalytics.TrackHandledException(exception, nameof(DroidFacebookService), nameof(SharePhoto));
            }

            return false;
        }

        private bool ShowDialog(ShareContent content, ShareDialog.Mode mode)
        {
            var shareDialog = new ShareDialog(MainActivity.Instance);

            // Returns true only when the SDK reports it can show this content and the dialog is
            // opened.
            if (shareDialog.CanShow(content, ShareDialog.Mode.Automatic))
            {
                shareDialog.Show(content, ShareDialog.Mode.Automatic);
                return true;
            }

            return false;
        }
    }

}
