/*
 * Result record of a standalone game, serialized with one-letter keys: game GUID, app ID, credit,
 * time in seconds and number of right answers, plus the integer OB.
 */
using System;

namespace SELDENOR.Mobile.Core.Models
{
    /// <summary>
    /// This Object will be submit to the standalone games API
    /// </summary>
    public class StandaloneGSResult
    {
        [Newtonsoft.Json.JsonProperty("g")]
        public Guid GameGUID { get; set; }
        [Newtonsoft.Json.JsonProperty("i")]
        public string AppId { get; set; }
        [Newtonsoft.Json.JsonProperty("o")]
        public int OB { get; set; }
        [Newtonsoft.Json.JsonProperty("c")]
        public uint Credit { get; set; }
        [Newtonsoft.Json.JsonProperty("s")]
        public uint TimeSeconds { get; set; }
        [Newtonsoft.Json.JsonProperty("n")]
        public uint NumberOfRightAnswers { get; set; }
    }
}
