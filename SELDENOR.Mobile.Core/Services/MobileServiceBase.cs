/*
 * Abstract base that wraps a MobileServiceClient and its current user. A session is either
 * restored from saved UserData or completed through AuthHandler, and both paths raise
 * MobileServiceUserInitialized once the user is set. Subclasses must assign MobileService,
 * AuthHandler and FacebookService before calling these members, and must implement the provider
 * login and UpdateSettingsUser. The string login and the API wrappers catch every exception,
 * report it to MobileAnalytics and return null instead.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Models;
using System.Collections.Generic;
using SELDENOR.Mobile.Core.Helpers;

namespace SELDENOR.Mobile.Core.Services
{
    public abstract class MobileServiceBase : IMobileService
    {
        #region members

        /// <summary>
        /// Assigned by the subclass; every member dereferences it.
        /// </summary>
        protected MobileServiceClient MobileService;
        protected IFacebookAuthService FacebookService;
        protected IGoogleAuthService GoogleService;
		
        public event EventHandler<MobileServiceUserInitializedEventArgs> MobileServiceUserInitialized;

        #endregion

        #region properties

        /// <summary>
        /// Setting the user here does not raise MobileServiceUserInitialized; only Init and
        /// ZumoWorkaround do.
        /// </summary>
        public MobileServiceUser CurrentUser
        {
            get { return MobileService.CurrentUser; }
            set { MobileService.CurrentUser = value; }
        }

        public MobileServiceAuthHandler AuthHandler { get; protected set; }

        #endregion

        #region methods

        /// <summary>
        /// Restores a session from the stored id and token without a network call; a null saved
        /// user changes nothing and raises no event.
        /// </summary>
        protected void Init(UserData savedUser)
        {
            if (savedUser != null)
            {
                AuthHandler.Client = this;
                AuthHandler.SavedUser = savedUser;
                MobileService.CurrentUser = new MobileServiceUser(savedUser.UserId) { MobileServiceAuthenticationToken = savedUser.Token };

                RaiseUserInitializedEvent(MobileService.CurrentUser);
            }
        }

        /// <summary>
        /// On a null result from the handler nothing is stored or raised, and null is returned.
        /// </summary>
        protected async Task<MobileServiceUser> ZumoWorkaround(MobileServiceAuthenticationProvider provider)
        {
            MobileServiceUser serviceUser = await AuthHandler.ZumoWorkaround(this);
            if (serviceUser != null)
            {
                // The saved user is stored before CurrentUser is set and the event fires, so
                // handlers reading AuthHandler.SavedUser already see the new user.
                AuthHandler.SavedUser = UpdateSettingsUser(serviceUser, provider);
                MobileService.CurrentUser = serviceUser;

                RaiseUserInitializedEvent(MobileService.CurrentUser);
            }
            return serviceUser;
        }

        public async Task<MobileServiceUser> LoginAsync(string provider)
        {
            MobileServiceUser serviceUser = null;
            try
            {
                // Enum.Parse throws for a name that matches no provider member; that failure is
                // logged and the method returns null.
                serviceUser = await LoginAsync((MobileServiceAuthenticationProvider)Enum.Parse(typeof(MobileServiceAuthenticationProvider), provider));
            }
            catch (Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex, "MobileServiceBase, Provider:" + provider, "LoginAsync");
            }
            return serviceUser;
        }

        //Host methods should use this with their API specific calls
        public async Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method)
        {
            // A failed call is only logged, so callers receive null and must check for it.
            JToken response = null;
            try
            {
                response = await MobileService.InvokeApiAsync(apiName, body, method, null, default(System.Threading.CancellationToken));
            }
            catch (Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex, "MobileServiceBase, api call:" + apiName, "InvokeApiAsync");
            }
            return response;
        }

        public async Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            JToken response = null;
            try
            {
                // Same failure handling as above, for calls that send query parameters but no
                // body.
                response = await MobileService.InvokeApiAsync(apiName, method, parameters, default(System.Threading.CancellationToken));
            }
            catch(Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex, "MobileServiceBase, api call:" + apiName, "InvokeApiAsync");
            }
            return response;
        }

        public async Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters)
        {
            JToken response = null;
            try
            {
                // Variant with both a body and query parameters, with the same null-on-failure
                // result.
                response = await MobileService.InvokeApiAsync(apiName, body, method, parameters, default(System.Threading.CancellationToken));
            }
            catch (Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex, "MobileServiceBase, api call:" + apiName, "InvokeApiAsync");
            }
            return response;
        }

        //Host methods should use this in their login methods
        public abstract Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider);

        //Host methods should use this in their logout method
        public async void Logout()
        {
            // Logout is async void, so callers cannot await it or observe failures; if the service
            // logout throws, the Facebook logout is skipped.
            try
            {
                await MobileService.LogoutAsync();
                await FacebookService.LogoutAsync();
            }
            catch (Exception ex)
            {
                MobileAnalytics.TrackHandledException(ex, "MobileServiceBase", "Logout");
            }
        }

        private void RaiseUserInitializedEvent(MobileServiceUser user)
        {
            // The null-conditional call makes raising safe when no handler is attached.
            MobileServiceUserInitialized?.Invoke(this, new MobileServiceUserInitializedEventArgs(user));
        }

        /// <summary>
        /// The subclass maps the authenticated user to UserData, which ZumoWorkaround stores as
        /// AuthHandler.SavedUser.
        /// </summary>
        protected abstract UserData UpdateSettingsUser(MobileServiceUser mobileServiceUser, MobileServiceAuthenticationProvider provider);

        #endregion
    }
}
