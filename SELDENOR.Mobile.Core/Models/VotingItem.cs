/*
 * One vote submission: a vote ID, a user ID and the chosen answer IDs, under keys "v", "u" and
 * "a".
 */
using System.Collections.Generic;

namespace SELDENOR.Mobile.Core.Models
{
    public class VotingItem
    {
        [Newtonsoft.Json.JsonProperty("v")]
        public uint VoteID { get; set; }
        [Newtonsoft.Json.JsonProperty("u")]
        public string UserID { get; set; }
        [Newtonsoft.Json.JsonProperty("a")]
        public List<uint> AnswerIDs { get; set; }
    }
}
