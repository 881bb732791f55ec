/*
 * Standard frame with FrameType fixed to Standard and a message-and-picture payload under key "d".
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class StandardFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.Standard; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public StandardFrameData Data { get; set; }
    }
}
