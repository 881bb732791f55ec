/*
 * Plain container identifying the application and the device it runs on, by ID, type and platform.
 */
namespace SELDENOR.Mobile.Core.Models
{
    public class ApplicationData
    {
        public string ApplicationID { get; set; }
        public string DeviceID{ get; set; }
        public string DeviceType { get; set; }
        public string DevicePlatform { get; set; }
    }
}
