/*
 * Maps one answer's result from one-letter JSON keys. PercentValue divides the received percent by
 * 100, so 42.5 becomes 0.425, and it is never serialized.
 */
using Newtonsoft.Json;
using GalaSoft.MvvmLight;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class QuizResult
    {
        [JsonProperty("i")]
        public uint AnswerId { get; set; }       

        [JsonIgnore]
        public string AnswerMessage { get; set; }

        [JsonProperty("p")]
        public decimal Percent { get; set; }

        [JsonIgnore]
        public decimal PercentValue { get { return this.Percent / (decimal)100; } }

        [JsonProperty("c")]
        public uint? Credit { get; set; }

		[JsonProperty("a")]
		public string AdditionalData { get; set; }
    }
}
