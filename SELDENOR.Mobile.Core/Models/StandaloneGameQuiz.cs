/*
 * One standalone quiz question with category, level, answer list, the ID of the right answer, an
 * answer limit and a time allowance in seconds; properties serialize under their own names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SELDENOR.Mobile.Core.Models.SignalR;
using System.Net.Http;

namespace SELDENOR.Mobile.Core.Models
{
    public class StandaloneGameQuiz
    {
        public uint Id { get; set; }
        public uint Level { get; set; }
        public string Category { get; set; }
        public string Question { get; set; }
        public List<StandaloneGameAnswer> Answers { get; set; }
        public uint RightAnswerId { get; set; }
        public uint AnswerLimit { get; set; }
        public int AvailableTimeSeconds { get; set; }
    }
}
