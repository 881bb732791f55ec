/*
 * JSON model for two URLs, read from the playURL and stopURL keys.
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.Config
{
    public class AudioDesign
    {
        [JsonProperty("playURL")]
        public string PlayURL { get; set; }

        [JsonProperty("stopURL")]
        public string StopURL { get; set; }
    }
}
