using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Core.Extensions
{
    public static class MobileServiceExtensions
    {
        /// <summary>
        /// Reads the "exp" claim of the signed-in user's token; null when there is no user or the
        /// token carries no readable expiry.
        /// </summary>
        public static DateTime? GetAuthenticationTokenExpiry(this IMobileService mobileService)
        {
            var parts = mobileService?.CurrentUser?.MobileServiceAuthenticationToken?.Split('.');
            if (parts == null || parts.Length < 2) { return null; }

            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                var exp = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["exp"];
                return exp == null ? (DateTime?)null : DateTimeOffset.FromUnixTimeSeconds(exp.Value<long>()).LocalDateTime;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The quiz a token was issued for: the path segment before "messages" in its "sr" address.
        /// </summary>
        public static uint? GetQuizId(this SASResult sasResult)
        {
            var match = Regex.Match(WebUtility.UrlDecode(sasResult?.SASToken ?? string.Empty), "sr=(?<uri>[^&]*)");
            if (!match.Success || !Uri.TryCreate(match.Groups["uri"].Value, UriKind.Absolute, out Uri uri)) { return null; }

            var segments = uri.AbsolutePath.Trim('/').Split('/');
            var index = Array.LastIndexOf(segments, "messages");
            return index > 0 && uint.TryParse(segments[index - 1], out uint quizId) ? quizId : (uint?)null;
        }
    }
}
