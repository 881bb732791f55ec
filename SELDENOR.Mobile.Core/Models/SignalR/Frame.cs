/*
 * Base frame read from JSON with one-letter keys; subclasses add a "d" payload and pin FrameType
 * to a constant.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class Frame
    {
        [Newtonsoft.Json.JsonProperty("i")]
        public uint ID { get; set; }
        [Newtonsoft.Json.JsonProperty("r")]
        public uint RunDownID { get; set; }
        [Newtonsoft.Json.JsonProperty("t")]
        public int Type { get; set; }
        [Newtonsoft.Json.JsonProperty("s")]
        public bool? Shareable { get; set; }
        [Newtonsoft.Json.JsonProperty("h")]
        public string HashTag { get; set; }
        [Newtonsoft.Json.JsonProperty("a")]
        public int? AppRatingDelay { get; set; }

        [JsonIgnore]
        public virtual FrameType FrameType { get { return (FrameType)this.Type; } }

        [JsonIgnore]
        public string Name { get; set; }
    }
}
