/*
 * Signed-in user's ID, token and provider, with age and terms flags and an optional token expiry.
 */
using System;

namespace SELDENOR.Mobile.Core.Models
{
    public class UserData
    {
        public string UserId { get; set; }
        public string Token { get; set; }
        public string Provider { get; set; }
        public bool Is18 { get; set; }
        public bool IsTnCAccepted	{ get; set; }
        public DateTime? AuthTokenExpiry { get; set; }
    }
}
