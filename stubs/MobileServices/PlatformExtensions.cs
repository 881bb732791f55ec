// Replacement of the Azure Mobile Apps client's platform part. The server-side sign-in runs in a
// browser, which this device cannot show: the login page of the backend is asked directly, naming
// this device.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    public static class CurrentPlatform
    {
        public static void Init()
        {
        }
    }

    public static class MobileServiceClientExtensions
    {
        public static async Task<MobileServiceUser> LoginAsync(this MobileServiceClient client, object context, MobileServiceAuthenticationProvider provider)
        {
            var parameters = new Dictionary<string, string> { ["device"] = Environment.MachineName };
            return client.SetUser(await client.SendAsync(HttpMethod.Get, ".auth/login/" + provider.ToString().ToLowerInvariant(), null, parameters, CancellationToken.None));
        }
    }
}
