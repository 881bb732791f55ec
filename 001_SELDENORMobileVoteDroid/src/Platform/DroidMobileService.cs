using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Extensions;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Services;
using SELDENOR.Mobile.Vote.Helpers;

namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    /// <summary>
    /// Azure Mobile Apps client that signs in with tokens from the Facebook or Google SDK and
    /// stores the signed-in user in settings.
    /// </summary>
    public class DroidMobileService : MobileServiceBae, IMobileService
    {
        public DroidMobileService()
        {
            AuthHandler = new MobileServiceAuthHandler();
            MobileService = new MobileServiceClient("https://vote-backend.example", AuthHandler);

            FacebookService = new DroidFacebookService();
            GoogleService = new DroidGoogleService();

            var settings = Settings.Instance.CurrentUser;
            // Restores any user saved in settings when the client is created.
            Init(settings);
        }

        public override async Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider)
        {
            try {
                MobileServiceUser mobileServiceUser = null;

                if (provider == MobileServiceAuthenticationProvider.Facebook) {
                    try {
                        var token = await FacebookService.LoginAsync();
                        var payload = new JObject();
                        // The backend expects the Facebook token under "access_token" and the
                        // Google token under "id_token".
                        payload.Add ("access_token", token);
                        mobileServiceUser = await MobileService.LoginAsync (provider, payload);
                        
                    } catch (TaskCanceledException) {
                        return null; //Not logged in
                    } catch (Exception ex) {
                        // On a Facebook SDK error a server-side login flow is started, but the
                        // method still returns null.
                        await MobileService.LoginAsync (Xamarin.Forms.Forms.Context, provider);
                        MobileAnalytics.TrackHandledException (ex, "DroidMobileService, Facebook section", "LoginAsync");
                        return null; // Does nothing more
                    }
                } else if (provider == MobileServiceAuthenticationProvider.Google) {
                    try {
                        var token = await GoogleService.LoginAsync ();
                        var payload = new JObject ();
                        payload.Add ("id_token", token);
                        mobileServiceUser = await MobileService.LoginAsync (provider, payload);
                        
                    } catch (Exception ex) {
                        await MobileService.RefreshUserAsync ();
                        MobileAnalytics.TrackHandledException (ex, "DroidMobileService, Google section", "LoginAsync");
                        return null; // Does nothing more
                    }
                } else {
                    mobileServiceUser = await MobileService.LoginAsync (Xamarin.Forms.Forms.Context, provider);
                }

                // Settings are saved before Init so that Init sees the new user.
                UpdateSettingsUser(mobileServiceUser, provider);
                Init(Settings.Instance.CurrentUser);
                // When ZumoWorkaround returns null the user from the login is kept.
                mobileServiceUser = await ZumoWorkaround(provider) ?? mobileServiceUser;

                return mobileServiceUser;
            } catch (Exception ex) {
                MobileAnalytics.TrackHandledException (ex, "DroidMobileService, Provider: " + provider.ToString(), "LoginAsync");
            }
            return null;
        }

        protected override UserData UpdateSettingsUser(MobileServiceUser mobileServiceUser, MobileServiceAuthenticationProvider provider)
        {
            Settings.Instance.CurrentUser = new UserData
            {
                UserId = mobileServiceUser.UserId,
                Token = mobileServiceUser.MobileServiceAuthenticationToken,
                Provider = provider.ToString(),
                AuthTokenExpiry = this.GetAuthenticationTokenExpiry()
            };

            return Settings.Instance.CurrentUser;
        }
    }
}
