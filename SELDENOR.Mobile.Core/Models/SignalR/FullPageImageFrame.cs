/*
 * Full-page image frame whose FrameType is fixed to FullPageImage, carrying a picture payload
 * under key "d".
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class FullPageImageFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.FullPageImage; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public FullpageImageFrameData Data { get; set; }
    }
}
