/*
 * Holds only the picture URL of a full-page image frame.
 */
namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class FullpageImageFrameData
    {
        [Newtonsoft.Json.JsonProperty("p")]
        public string PictureURL { get; set; }
    }
}
