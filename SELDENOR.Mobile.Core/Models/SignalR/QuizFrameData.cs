/*
 * Quiz payload with question, answers, answer limit, wrong answer IDs, background and planned
 * close time under one-letter JSON keys. The status travels as a raw integer and is exposed as
 * QuizStatus by a cast. AvailableCredit is the only observable member and is local-only, so views
 * bound to it update when it is set.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class QuizFrameData : ObservableObject
    {
        [Newtonsoft.Json.JsonProperty("g")]
        public uint GameId { get; set; }
        [Newtonsoft.Json.JsonProperty("i")]
        public uint QuizId { get; set; }
        [Newtonsoft.Json.JsonProperty("n")]
        public uint QuizNumber { get; set; }
        [Newtonsoft.Json.JsonProperty("s")]
        public int Status { get; set; }
        [JsonIgnore]
        public QuizStatus QuizStatus
        {
            get
            {
                // Both directions are plain casts, so an undefined status number passes through
                // unchanged.
                return (QuizStatus)this.Status;
            }
            set
            {
                this.Status = (int)value;
            }

        }
        [Newtonsoft.Json.JsonProperty("q")]
        public Question Question { get; set; }
        [Newtonsoft.Json.JsonProperty("a")]
        public List<Answer> Answers { get; set; }
        [Newtonsoft.Json.JsonProperty("l")]
        public int AnswerLimit { get; set; }
        [Newtonsoft.Json.JsonProperty("w")]
        public List<uint> WrongAnswerIds { get; set; }
        [Newtonsoft.Json.JsonProperty("b")]
        public string BackgroundURL { get; set; }
        [Newtonsoft.Json.JsonProperty("c")]
        public DateTime PlannedCloseTimeUTC { get; set; }

        /// <summary>
        /// Stays null until something assigns it, because JSON never fills it.
        /// </summary>
        private uint? _availableCredit;
        [JsonIgnore]
        public uint? AvailableCredit {
            get { return _availableCredit;}
            set { Set(() => AvailableCredit, ref _availableCredit, value); }
        }

        [Newtonsoft.Json.JsonProperty("m")]
        public uint AnswerMinCredit { get; set; }

        [JsonIgnore]
        public bool IsQuizOpen { get { return this.QuizStatus == QuizStatus.QuizOpen; } }
    }
}
