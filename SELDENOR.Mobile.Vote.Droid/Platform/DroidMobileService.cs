/*
 * Android client for the mobile backend. The constructor sets up the service client with an auth
 * handler and the Facebook and Google services, then restores the saved user. For Facebook and
 * Google, LoginAsync gets a token on the device and sends it to the backend. Other providers use
 * the client's own login screen. On success the user is saved to settings, the state is
 * reinitialised, and the ZumoWorkaround result is preferred when it is not null. Every failure
 * path returns null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Microsoft.WindowsAzure.MobileServices;
using Xamarin.Forms;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Extensions;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Services;
using SELDENOR.Mobile.Vote.Droid.Platform;
using SELDENOR.Mobile.Core.Helpers;

[assembly: Dependency(typeof(DroidMobileService))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidMobileService : MobileServiceBase, IMobileService
    {
        public DroidMobileService()
        {
            AuthHandler = new MobileServiceAuthHandler();
            MobileService = new MobileServiceClient("https://vote-backend.example", AuthHandler);
            FacebookService = new DroidFacebookService();
            GoogleService = new DroidGoogleService();

            // Restores the user saved by an earlier login, so a returning user starts with stored
            // credentials.
            var userData = SELDENOR.Mobile.Vote.Helpers.Settings.Instance.CurrentUser;
            Init(userData);
        }

        public override async Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider)
        {
            try
            {
                MobileServiceUser user = null;
                if (provider == MobileServiceAuthenticationProvider.Facebook)
                {
                    try
                    {
                        var accessToken = await FacebookService.LoginAsync();
                        var payload = new JObject();
                        // Facebook tokens go in the payload as access_token; Google uses id_token
                        // below.
                        payload.Add("access_token", accessToken);
                        // Make a call to the provider's OAuth login interface
                        user = await MobileService.LoginAsync(provider, payload);
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        // A cancelled Facebook login returns null without logging.
                        return null;
                    }
                    catch (Exception ex)
                    {
                        // After another Facebook failure, the interactive login is run, but its
                        // result is dropped and null is still returned.
                        await MobileService.LoginAsync(Forms.Context, provider);
                        MobileAnalytics.TrackHandledException(ex, $"{nameof(DroidMobileService)}, Facebook section", nameof(LoginAsync));
                        return null;
                    }
                }
                else if (provider == MobileServiceAuthenticationProvider.Google)
                {
                    try
                    {
                        var idToken = await GoogleService.LoginAsync();
                        var payload = new JObject();
                        payload.Add("id_token", idToken);
                        // Make a call to the provider's OAuth login interface
                        user = await MobileService.LoginAsync(provider, payload);
                    }
                    catch (Exception ex)
                    {
                        //User login failed, attempt to pseudo-refresh the current token
                        await MobileService.RefreshUserAsync();
                        // If RefreshUserAsync itself throws, this line is skipped and the outer
                        // catch logs the error; null is returned either way.
                        MobileAnalytics.TrackHandledException(ex, $"{nameof(DroidMobileService)}, Google section", nameof(LoginAsync));
                        return null;
                    }
                }
                else
                {
                    // Other providers sign in through the client's login screen, using the current
                    // context.
                    user = await MobileService.LoginAsync(Forms.Context, provider);
                }

                // Settings are written before Init so that Init reads the user who just signed in.
                UpdateSettingsUser(user, provider);
                Init(SELDENOR.Mobile.Vote.Helpers.Settings.Instance.CurrentUser);

                var zUser = await ZumoWorkaround(provider);
                user = zUser ?? user;

                return user;
            }
            catch (Exception ex)
            {
                // Failures after a provider login, including a null user in UpdateSettingsUser,
                // are logged here.
                MobileAnalytics.TrackHandledException(ex, $"{nameof(DroidMobileService)}, Provider: {provider}", nameof(LoginAsync));
            }

            return null;
        }

        /// <summary>
        /// Overwrites the stored user with the client's id and token, the provider name and the
        /// token expiry from GetAuthenticationTokenExpiry.
        /// </summary>
        protected override UserData UpdateSettingsUser(MobileServiceUser mobileServiceUser, MobileServiceAuthenticationProvider provider)
        {
            SELDENOR.Mobile.Vote.Helpers.Settings.Instance.CurrentUser = new UserData
            {
                UserId = mobileServiceUser.UserId,
                Token = mobileServiceUser.MobileServiceAuthenticationToken,
                Provider = provider.ToString(),
                AuthTokenExpiry = this.GetAuthenticationTokenExpiry()
            };

            return SELDENOR.Mobile.Vote.Helpers.Settings.Instance.CurrentUser;
        }
    }
}
