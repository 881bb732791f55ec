/*
 * Observable answer of a standalone game quiz. Unlike Answer, it has no JSON key attributes, so
 * ID, text and credit serialize under their own names. It has no Equals override, so instances
 * compare by reference.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;

namespace SELDENOR.Mobile.Core.Models
{
    public class StandaloneGameAnswer : ObservableObject
    {
        public uint AnswerId { get; set; }
        public string Text { get; set; }
        private uint _credit;
        public uint Credit
        {
            get { return _credit; }
            set { 
                // Every assignment also notifies CreditPercentValue, which reads both Credit and
                // AnswerMaxCredit.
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
                    // Rounds up: 3 of 8 gives 37.5 and so 38; with a zero limit the result is 0.
                    return Math.Ceiling(((Double)this.Credit / (Double)this.AnswerMaxCredit) * 100);
                }
                return 0;
            }
        }

        private bool _isWrongAnswer;
        public bool IsWrongAnswer {
            get { return _isWrongAnswer; }
            set { Set(() => IsWrongAnswer, ref _isWrongAnswer, value); }
        }
    }
}
