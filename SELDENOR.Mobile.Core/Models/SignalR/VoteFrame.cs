/*
 * Vote frame with FrameType fixed to Vote and its vote payload read from key "d".
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class VoteFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.Vote; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public VoteFrameData Data { get; set; }
    }
}
