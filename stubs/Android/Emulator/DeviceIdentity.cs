// Stand-in of the identity of the phone (Settings.Secure.ANDROID_ID-like id kept with the device data),
// used by the sign-in and push stand-ins to make tokens on this device.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Android.Emulator
{
    public static class DeviceIdentity
    {
        private static string Read(string name, Func<string> make)
        {
            var path = Path.Combine(AndroidDevice.DataDirectory, name);
            lock (typeof(DeviceIdentity))
            {
                if (File.Exists(path)) return File.ReadAllText(path).Trim();
                var v = make();
                Directory.CreateDirectory(AndroidDevice.DataDirectory);
                File.WriteAllText(path, v);
                return v;
            }
        }

        private static string Hex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

        public static string AndroidId => Read("android_id", () => Hex(8));
        public static string PushToken => Read("fcm_token", () => AndroidId + ":" + Hex(24));

        // The account this device signs in with at a provider: stable for the device.
        public static string UserId(string provider) =>
            Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(provider + "/" + AndroidId))).ToLowerInvariant().Substring(0, 16);

        // A fresh sign-in token: provider, device account, time and randomness.
        public static string MakeToken(string provider) => $"{provider}-{UserId(provider)}-{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}-{Hex(12)}";
    }
}
