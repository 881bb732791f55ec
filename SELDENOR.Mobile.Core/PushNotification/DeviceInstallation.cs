/*
 * Lower-case properties of a push installation; PushNotificationServiceBase serializes one to JSON
 * as the body of its installation PUT request.
 */
using System.Xml.Serialization;

namespace SELDENOR.Mobile.Core.PushNotification
{
    public class DeviceInstallation
    {
        public string installationId { get; set; }
        public string platform { get; set; }
        public string pushChannel { get; set; }
        public string[] tags { get; set; }
        public string user { get; set; }
        public string appId { get; set; }
    }
}
