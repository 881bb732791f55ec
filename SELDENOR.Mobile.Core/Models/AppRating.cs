/*
 * Plain container for one app rating submission: app version, platform, sign-in provider, IP
 * address and the scored form answers.
 */
using System;

namespace SELDENOR.Mobile.Core.Models
{
    public class AppRating
    {
        public string Version { get; set; }
        public string Platform { get; set; }
        public string AuthProvider { get; set; }
        public string IpAddress { get; set; }
        public AppRatingData FormData { get; set; }
    }
}
