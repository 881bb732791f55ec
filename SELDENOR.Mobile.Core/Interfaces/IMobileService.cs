/*
 * Declares a client for the mobile backend: login per provider, logout, the current user and its
 * shared auth handler. Two InvokeApiAsync overloads differ only in whether a JSON body is sent.
 * MobileServiceUserInitialized passes the MobileServiceUser in its event args.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Services;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IMobileService
    {
        event EventHandler<MobileServiceUserInitializedEventArgs> MobileServiceUserInitialized;
        MobileServiceUser CurrentUser { get; }
        MobileServiceAuthHandler AuthHandler { get; }
        Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider);
        void Logout();
        Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters);
        Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters);
    }
}
