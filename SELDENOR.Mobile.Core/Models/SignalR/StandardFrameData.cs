/*
 * Message text and picture URL of a standard frame, under keys "m" and "p".
 */
namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class StandardFrameData
    {
        [Newtonsoft.Json.JsonProperty("m")]
        public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty("p")]
        public string PictureURL { get; set; }
    }
}
