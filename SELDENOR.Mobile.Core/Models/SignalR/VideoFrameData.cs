/*
 * Video payload: a picture URL, the video URL and a title, under keys "p", "v" and "t".
 */
namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class VideoFrameData
    {
        [Newtonsoft.Json.JsonProperty("p")]
        public string PictureURL { get; set; }
        [Newtonsoft.Json.JsonProperty("v")]
        public string VideoURL { get; set; }
        [Newtonsoft.Json.JsonProperty("t")]
        public string Title { get; set; }
    }
}
