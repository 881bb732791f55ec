/*
 * Builds a Shared Access Signature token. The lowercased hub connection string is URL-encoded as
 * the resource, and the expiry is set to one hour from now in epoch seconds. The resource and
 * expiry, joined by a newline, are signed with HMAC-SHA256 using the UTF-8 bytes of the SAS key.
 * The signature is then Base64- and URL-encoded and combined with the key name.
 */
using Android.Util;
using Java.Lang;
using Java.Net;
using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;
using System.Text;
using SELDENOR.Mobile.Core.Hub;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Vote.Droid.Platform.Hub
{
    public class DroidConnectionStringUtility : ConnectionStringUtilityBase
    {
        public override string GetSasToken(IConnectionStringProvider provider, int minUntilExpire)
        {
            ConnectionData connectionData = provider.GetConnectionData();
            // Lowercasing after encoding also lowercases the percent escapes, so the same string
            // is used in the signed text and in sr.
            var targetUri = URLEncoder.Encode(connectionData.HubConnectionString.ToLower(), "UTF-8").ToLower();

            var expiresOnDate = JavaSystem.CurrentTimeMillis();
            var expiryMinutes = 60;
            expiresOnDate += expiryMinutes * 60 * 1000;
            // This holds seconds since the epoch, e.g. 1,000,000,000,000 ms plus
            // 3,600,000 ms gives 1,000,003,600.
            long expiresInSeconds = expiresOnDate / 1000;
            // The string to sign is the resource, a newline, then the expiry in seconds.
            var toSign = targetUri + "\n" + expiresInSeconds;

            byte[] keyBytes = GetBytes(connectionData.SasKeyValue);
            SecretKeySpec signingKey = new SecretKeySpec(keyBytes, "HmacSHA256");
            Mac mac = Mac.GetInstance("HmacSHA256");
            mac.Init(signingKey);
            byte[] rawHmac = mac.DoFinal(GetBytes(toSign));
            // NoWrap keeps the Base64 text on one line; URL encoding escapes the +, / and = it can
            // contain.
            var signature = URLEncoder.Encode(Base64.EncodeToString(rawHmac, Base64Flags.NoWrap), "UTF-8");

            var sasToken = "SharedAccessSignature sr=" + targetUri + "&sig=" + signature + "&se=" + expiresInSeconds + "&skn=" + connectionData.SasKeyName;

            return sasToken;
        }

        private static byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }
    }
}
