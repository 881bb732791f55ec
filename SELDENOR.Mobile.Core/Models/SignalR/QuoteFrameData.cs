/*
 * Quote payload: the quoted text, the quoted person's name and a picture URL, each under a
 * one-letter key.
 */
namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class QuoteFrameData
    {
        [Newtonsoft.Json.JsonProperty("m")]
        public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty("n")]
        public string PersonName { get; set; }
        [Newtonsoft.Json.JsonProperty("p")]
        public string PictureURL { get; set; }
    }
}
