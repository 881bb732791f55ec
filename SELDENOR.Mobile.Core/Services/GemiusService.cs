/*
 * Sends tracking GET requests, where an audience call first appends an encoded extra parameter
 * built from device idiom, platform, action and item, and request failures never reach the caller.
 */
using System.Net;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Interfaces;


namespace SELDENOR.Mobile.Core.Services
{
    public class GemiusService : IGemiusService
    {
        private readonly ISystemInfo _systemInfo;

        public GemiusService(ISystemInfo systemInfo)
        {
            _systemInfo = systemInfo;
        }

        public async Task SendAudienceAsync(string url, string action, string item)
        {
            var extra = $"platform={_systemInfo.GetDeviceIdiom()}|os={_systemInfo.GetDevicePlatform()}|action={action}|item={item}";
            // The url must already contain a query string, since extra is appended with an
            // ampersand; e.g. a url ending in ?id=1 becomes ?id=1&extra= followed by the encoded
            // text.
            var targetUrl = $"{url}&extra={WebUtility.UrlEncode(extra)}";

            await SendRequestAsync(targetUrl);
        }

        public async Task SendImpressionAsync(string url)
        {
            await SendRequestAsync(url);
        }

        private async Task SendRequestAsync(string url)
        {
            // The response is not read, and any exception is swallowed, so a tracking call always
            // completes without error.
            try
            {
                var webClient = new HttpClient();
                await webClient.GetAsync(url);
            }
            catch (Exception)
            {
            }
        }


    }
}
