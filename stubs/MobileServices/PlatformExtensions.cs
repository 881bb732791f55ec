// Replacement of the Azure Mobile Apps client's platform part: the server-side (browser) sign-in
// cannot be shown on this device, so the sign-in is made with a token made on this device.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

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
        public static Task<MobileServiceUser> LoginAsync(this MobileServiceClient client, object context, MobileServiceAuthenticationProvider provider)
        {
            var deviceToken = $"{Environment.MachineName}-{provider}-{Guid.NewGuid():N}";
            return client.LoginAsync(provider, new JObject { ["access_token"] = deviceToken });
        }
    }
}
