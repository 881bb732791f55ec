/*
 * Observable answer option read from JSON under one-letter keys, with a local-only credit limit
 * and design fields marked JsonIgnore. Changes to Credit or AnswerMaxCredit also notify bound
 * views that CreditPercentValue changed. Two answers are equal when their IDs match, so lists and
 * hash sets treat a re-received copy as the same answer.
 */
using System;
using SELDENOR.Mobile.Core.Models.Config;
using Newtonsoft.Json;
using GalaSoft.MvvmLight;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class Answer : ObservableObject
    {
        [Newtonsoft.Json.JsonProperty("i")]
        public uint AnswerID { get; set; }
        [Newtonsoft.Json.JsonProperty("m")]
        public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty("p")]
        public string PictureURL { get; set; }
        private uint _credit;
        [Newtonsoft.Json.JsonProperty("c")]
        public uint Credit
        {
            get { return _credit; }
            set { 
                // Set raises a change only when the value differs, but the percentage notice on
                // the next line is raised on every assignment.
                Set(() => Credit, ref _credit, value);
                RaisePropertyChanged(() => CreditPercentValue);
            }
        }
        private uint _answerMaxCredit;
        [JsonIgnore]
        public uint AnswerMaxCredit
        {
            get { return _answerMaxCredit; }
            set { 
                Set(() => AnswerMaxCredit, ref _answerMaxCredit, value);
                RaisePropertyChanged(() => CreditPercentValue);
            }
        }

        [JsonIgnore]
        public double CreditPercentValue
        {
            get {
                if (this.AnswerMaxCredit != 0)
                {
                    // Rounds up: a credit of 1 against a limit of 3 gives 33.33, shown as 34; a
                    // zero limit returns 0 instead of dividing by zero.
                    return Math.Ceiling(((Double)this.Credit / (Double)this.AnswerMaxCredit) * 100);
                }
                return 0;
            }
        }

        private bool _isWrongAnswer;
        /// <summary>
        /// Not marked JsonIgnore, so it is serialized under its own name rather than a short key.
        /// </summary>
        public bool IsWrongAnswer {
            get { return _isWrongAnswer; }
            set { Set(() => IsWrongAnswer, ref _isWrongAnswer, value); }
        }

        [JsonIgnore]
        public ListDesign ListDesign { get; set; }
        [JsonIgnore]
        public VoteDesign VoteDesign { get; set; }

        public override bool Equals(object obj)
        {
            Answer other = obj as Answer;
            if (other == null)
                return false;

            // Only the ID is compared; message, picture and credit are ignored, and GetHashCode
            // uses the same ID so the two stay consistent.
            return this.AnswerID == other.AnswerID;
        }

        public override int GetHashCode()
        {
            return this.AnswerID.GetHashCode();
        }

        // This is needed in order to prevent text overflow when using two lines of text in a single button
        // In case of one single area of text lets generate larger text
        [JsonIgnore]
        public int AdaptiveFontSize { get {
                return this.Message == null || this.Message.Length <= 21 ? 22 : 20;	
            } }
    }
}
