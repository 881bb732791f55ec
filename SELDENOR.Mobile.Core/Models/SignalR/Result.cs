/*
 * Per-answer result read from JSON and tied to an answer by AnswerID, with selection and design
 * set locally.
 */
using GalaSoft.MvvmLight;
using SELDENOR.Mobile.Core.Models.Config;
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class Result
    {
        [Newtonsoft.Json.JsonProperty("i")]
        public uint AnswerID { get; set; }
        [Newtonsoft.Json.JsonProperty("p")]
        public byte Percent { get; set; }
        
        [Newtonsoft.Json.JsonProperty("c")]
        public uint? Count { get; set; }

        [Newtonsoft.Json.JsonProperty("a")]
        public string AdditionalData { get; set; }

        [JsonIgnore]
        public bool IsSelected { get; set; }

        [JsonIgnore]
        public ListDesign ListDesign { get; set; }
    }
}
