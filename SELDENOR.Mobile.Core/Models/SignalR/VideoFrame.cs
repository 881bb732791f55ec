/*
 * Video frame with FrameType fixed to Video and its video payload read from key "d".
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class VideoFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.Video; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public VideoFrameData Data { get; set; }
    }
}
