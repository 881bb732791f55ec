/*
 * Maps a click count and a tendency to the short JSON keys "c" and "t".
 */
namespace SELDENOR.Mobile.Core.Models
{
    public class ClickerStatus
    {
        [Newtonsoft.Json.JsonProperty("c")]
        public uint ClickCount { get; set; }

        [Newtonsoft.Json.JsonProperty("t")]
        public uint Tendency { get; set; }
    }
}
