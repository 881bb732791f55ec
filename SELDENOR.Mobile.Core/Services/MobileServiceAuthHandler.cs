using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Core.Services
{
    /// <summary>
    /// Shared by every Mobile Apps client of the app: sends the saved user's token with each call
    /// that has none, so the token and status services are signed in as soon as the main one is.
    /// </summary>
    public class MobileServiceAuthHandler : DelegatingHandler
    {
        private const string AuthHeader = "X-ZUMO-AUTH";

        public IMobileService Client { get; set; }

        public UserData SavedUser { get; set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var token = Client?.CurrentUser?.MobileServiceAuthenticationToken ?? SavedUser?.Token;
            if (!request.Headers.Contains(AuthHeader) && !string.IsNullOrEmpty(token))
            {
                request.Headers.Add(AuthHeader, token);
            }
            return base.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// Takes the user the client signed in with as the one to keep; null when there is none.
        /// </summary>
        public Task<MobileServiceUser> ZumoWorkaround(IMobileService client)
        {
            Client = client;
            var user = client?.CurrentUser;
            return Task.FromResult(user == null ? null : new MobileServiceUser(user.UserId) { MobileServiceAuthenticationToken = user.MobileServiceAuthenticationToken });
        }
    }
}
