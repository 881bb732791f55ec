/*
 * Quote frame with FrameType fixed to Quote and its quote payload read from key "d".
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class QuoteFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.Quote; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public QuoteFrameData Data { get; set; }
    }
}
