using System;
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models
{
    /// <summary>
    /// State of a standalone game, which is serialized including the elapsed time.
    /// </summary>
    public class StandaloneGame
    {
        public Guid GameId { get; set; }
        /// <summary>
        /// The credit which each quiz of this game is going to be
        /// </summary>
        public uint AvailableCredit { get; set; }

        /// <summary>
        /// The quiz number which has already being played
        /// </summary>
        public uint QuizNumber { get; set; }

        /// <summary>
        /// How many quiz there are inside this game
        /// </summary>
        public uint NumberOfQuiz { get; set; }

        /// <summary>
        /// The game level
        /// </summary>
        public uint Level { get; set; }
        /// <summary>
        /// The quiz start date and time, used for EllapsedTime computation
        /// </summary>
        public DateTime QuizStartedAt { get; set; }

        public TimeSpan EllapsedTime { get; set; }

        [JsonIgnore]
        public string Status
        {
            get {
                // The total comes first: with 10 quizzes after 3 are played, this shows "10/3".
                return $"{NumberOfQuiz}/{QuizNumber}";
            }
        }

        [JsonIgnore]
        public bool IsFinished
        {
            get
            {
                // Only an exact match counts as finished; going past NumberOfQuiz never reports
                // finished.
                return NumberOfQuiz == QuizNumber;
            }
        }
    }
}
