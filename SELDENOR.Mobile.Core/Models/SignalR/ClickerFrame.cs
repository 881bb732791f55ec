/*
 * Clicker frame whose FrameType is always Clicker, whatever the wire type, with its payload under
 * key "d".
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class ClickerFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.Clicker; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public ClickerFrameData Data { get; set; }
    }
}
