using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Newtonsoft.Json.Linq;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.EventHandlers;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;

namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    /// <summary>
    /// Handles Facebook login and photo sharing through a hidden LoginButton whose result is turned
    /// into an awaitable task.
    /// </summary>
    public class DroidFacebookService : IFacebookAuthService, IFacebookShareService, IShareService
    {
        private readonly string[] Permissions = { "user_birthday" };

        private readonly LoginButton _loginButton;
        private readonly ICallbackManager _callbackManager;
        private readonly FacebookCallback<LoginResult> _loginCallback;
        private TaskCompletionSource<LoginResult> _loginCompletionSource;

        public DroidFacebookService()
        {
            FacebookSdk.ApplicationId = "YOUR_FACEBOOK_APP_ID";
            FacebookSdk.ApplicationName = "Studio Live";

            _loginButton = new LoginButton(MainActivity.Instance);
            _loginButton.SetReadPermissions(Permissions);

            _callbackManager = CallbackManagerFactory.Create();
            _loginCallback = new FacebookCallback<LoginResult>();
            // These handlers complete whatever task the last LoginAsync call created; a callback
            // before any login call would hit a null source.
            _loginCallback.Cancel += () => _loginCompletionSource.SetCanceled();
            _loginCallback.Error += (exception) => _loginCompletionSource.SetException(exception);
            _loginCallback.Success += (result) => _loginCompletionSource.SetResult(result);

            _loginButton.RegisterCallback(_callbackManager, _loginCallback);

            // Activity results have to be forwarded to the callback manager, or the login callback
            // never fires and LoginAsync waits for ever.
            MainActivity.Instance.ActivityResult += OnActivityResult;
        }

        void OnActivityResult(object sender, ActivityResultEventArgs e)
        {
            _callbackManager.OnActivityResult(e.RequestCode, (int)e.Result, e.Data);
        }

        /// <summary>
        /// Returns the current token at once if one exists; otherwise starts the login flow.
        /// Returns null on errors other than cancellation.
        /// </summary>
        public async Task<string> LoginAsync()
        {
            AccessToken accessToken = null;
            try
            {
                _loginCompletionSource = new TaskCompletionSource<LoginResult>();

                accessToken = AccessToken.CurrentAccessToken;
                if (accessToken == null)
                {
                    _loginButton.PerformClick();
                    var loginResult = await _loginCompletionSource.Task;
                    accessToken = loginResult.AccessToken;
                }
            }
            catch (TaskCanceledException exception)
            {
                // Cancellation is passed to the caller, which treats it as the user not logging
                // in.
                throw exception;
            }
            catch (Exception exception)
            {
                SELDENOR.Mobile.Core.Helpers.MobileAnalytics.TrackHandledException(exception, "DroidFacebookService", "LoginAsync");
            }

            return accessToken?.Token;
        }

        public Task LogoutAsync()
        {
            LoginManager.Instance.LogOut();
            return Task.FromResult(true);
        }

        public bool SharePhoto(byte[] data, string hashtag = null)
        {
            if (data == null)
                return false;

            try
            {
                var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);

				SharePhoto photo = new SharePhoto.Builder()
                                                 .SetBitmap(bitmap)
                                                 .Build() as SharePhoto;

				// A null hashtag still yields the tag "#".
				ShareHashtag hashtagPhoto = new ShareHashtag.Builder()
															.SetHashtag(string.Format("#{0}", hashtag))
				                                            .Build() as ShareHashtag;

				var content = new SharePhotoContent.Builder()
                    .AddPhoto(photo)
                    .SetShareHashtag(hashtagPhoto) as SharePhotoContent.Builder;

                // Returns true only when the dialog could be shown, not when the post was made.
                return ShowDialog(content.Build(), ShareDialog.Mode.Automatic);
            }
            catch (Exception exception)
            {
                SELDENOR.Mobile.Core.Helpers.MobileAnalytics.TrackHandledException(exception, "DroidFacebookService", "SharePhoto");
            }

            return false;
        }

        bool ShowDialog(ShareContent content, ShareDialog.Mode mode)
        {
            var dialog = new ShareDialog(MainActivity.Instance);
            var canShow = dialog.CanShow(content, ShareDialog.Mode.Automatic);

            if (canShow)
            {
                dialog.Show(content, ShareDialog.Mode.Automatic);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    
}
