/*
 * Serializes a user's quiz answers under one-letter JSON keys. It holds a sequence of answer-id
 * and credit pairs, a time string and a manual-stop flag. Each pair is built through its
 * two-argument constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.Quiz
{
    public class QuizUserAnswer
    {
        [JsonProperty ("d")]
        public IEnumerable<QuizUserAnswerItem> QuizUserData { get; set; }

        [JsonProperty("t")]
        public string Time { get; set; }

        [JsonProperty("m")]
        public bool ManuallyStopped { get; set; }
    }

    public class QuizUserAnswerItem
    {
        public QuizUserAnswerItem(uint answerId,uint credit)
        {
            AnswerId = answerId;
            Credit = credit;
        }

        [JsonProperty("i")]
        public uint AnswerId { get; set; }
        [JsonProperty("c")]
        public uint Credit { get; set; }
    }
}
