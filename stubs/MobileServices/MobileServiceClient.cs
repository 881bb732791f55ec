// Replacement of the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices), which is
// not served: the members the app calls, speaking the Mobile Apps REST shape over HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public enum MobileServiceAuthenticationProvider { MicrosoftAccount, Google, Twitter, Facebook, WindowsAzureActiveDirectory }

    public class MobileServiceUser
    {
        public MobileServiceUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }

        public string MobileServiceAuthenticationToken { get; set; }
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        /// <summary>
        /// This exception keeps only the response, and its message is the numeric status code
        /// followed by the raw response text; the library's exception also carries the request.
        /// </summary>
        public MobileServiceInvalidOperationException(string message, HttpResponseMessage response) : base(message)
        {
            Response = response;
        }

        public HttpResponseMessage Response { get; }
    }

    public interface IMobileServiceClient
    {
        MobileServiceUser CurrentUser { get; set; }

        Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters);

        Task<JToken> InvokeApiAsync(string apiName, JToken body);
    }

    public class MobileServiceClient : IMobileServiceClient
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The handlers run in the given order before the request goes out. A handler shared by
        /// several clients keeps the chain it was first given.
        /// </summary>
        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            MobileAppUri = new Uri(mobileAppUri.TrimEnd('/') + "/");
            HttpMessageHandler pipeline = new HttpClientHandler();
            foreach (var handler in (handlers ?? new HttpMessageHandler[0]).Reverse())
            {
                if (handler is DelegatingHandler delegating && delegating.InnerHandler == null)
                {
                    delegating.InnerHandler = pipeline;
                }
                pipeline = handler;
            }
            _http = new HttpClient(pipeline);
        }

        public Uri MobileAppUri { get; }

        public MobileServiceUser CurrentUser { get; set; }

        public Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters) =>
            InvokeApiAsync(apiName, null, method, parameters, CancellationToken.None);

        public Task<JToken> InvokeApiAsync(string apiName, JToken body) =>
            InvokeApiAsync(apiName, body, HttpMethod.Post, null, CancellationToken.None);

        public Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters, CancellationToken cancellationToken) =>
            InvokeApiAsync(apiName, null, method, parameters, cancellationToken);

        public Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters, CancellationToken cancellationToken) =>
            SendAsync(method, "api/" + apiName, body, parameters, cancellationToken);

        public async Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider, JObject token)
        {
            return SetUser(await SendAsync(HttpMethod.Post, ".auth/login/" + provider.ToString().ToLowerInvariant(), token, null, CancellationToken.None));
        }

        public async Task<MobileServiceUser> RefreshUserAsync()
        {
            // The request goes out even when no user is signed in, whereas the library throws
            // InvalidOperationException before sending.
            return SetUser(await SendAsync(HttpMethod.Get, ".auth/refresh", null, null, CancellationToken.None));
        }

        public Task LogoutAsync()
        {
            CurrentUser = null;
            return Task.CompletedTask;
        }

        internal MobileServiceUser SetUser(JToken login)
        {
            CurrentUser = new MobileServiceUser((string)login["user"]["userId"])
            {
                MobileServiceAuthenticationToken = (string)login["authenticationToken"]
            };
            return CurrentUser;
        }

        internal async Task<JToken> SendAsync(HttpMethod method, string path, JToken body, IDictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            var query = parameters == null || parameters.Count == 0 ? string.Empty :
                "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            using (var request = new HttpRequestMessage(method, new Uri(MobileAppUri, path + query)))
            {
                // Only the API version and Accept headers go out, plus X-ZUMO-AUTH once signed in;
                // the library's client also sends installation-id and version headers.
                request.Headers.Add("ZUMO-API-VERSION", "2.0.0");
                request.Headers.Add("Accept", "application/json");
                if (CurrentUser?.MobileServiceAuthenticationToken != null)
                {
                    request.Headers.Add("X-ZUMO-AUTH", CurrentUser.MobileServiceAuthenticationToken);
                }
                if (body != null)
                {
                    request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                }

                using (var response = await _http.SendAsync(request, cancellationToken))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new MobileServiceInvalidOperationException($"{(int)response.StatusCode} {text}", response);
                    }
                    return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                }
            }
        }
    }
}
