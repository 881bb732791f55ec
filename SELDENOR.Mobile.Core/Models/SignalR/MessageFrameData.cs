/*
 * Holds the text of a message frame under JSON key "m".
 */
namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class MessageFrameData
    {
        [Newtonsoft.Json.JsonProperty("m")]
        public string Message { get; set; }
    }
}
