/*
 * Message frame whose FrameType is fixed to Message, with its text payload read from key "d".
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class MessageFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.Message; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public MessageFrameData Data { get; set; }
    }
}
