/*
 * BlockDesign extended with a positionColor value read from JSON.
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.Config
{
    public class ScoreDesign : BlockDesign
    {
        [JsonProperty("positionColor")]
        public string PositionColor { get; set; }
    }
}
