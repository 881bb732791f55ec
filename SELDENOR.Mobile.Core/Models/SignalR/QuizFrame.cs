/*
 * Quiz frame with FrameType fixed to Quiz and its quiz payload under key "d".
 */
using Newtonsoft.Json;
namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class QuizFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return FrameType.Quiz; } }
        [Newtonsoft.Json.JsonProperty("d")]
        public QuizFrameData Data { get; set; }
    }
}
