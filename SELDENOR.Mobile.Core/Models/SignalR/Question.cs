namespace SELDENOR.Mobile.Core.Models.SignalR
{
    /// <summary>
    /// Quiz question text with an optional subtitle and picture.
    /// </summary>
    public class Question
    {
        [Newtonsoft.Json.JsonProperty("m")]
        public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty("s")] //Just a dirty title fix. The message and submessage should probably be placed in a data object for the type of frame or something more dynamic
        public string SubMessage { get; set; }
        [Newtonsoft.Json.JsonProperty("p")]
        public string PictureURL { get; set; }
    }
}
