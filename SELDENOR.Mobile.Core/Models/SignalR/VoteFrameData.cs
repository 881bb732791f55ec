/*
 * Models a vote frame received as JSON with one-letter keys and exposes computed views of it for
 * data binding. Raw integer codes for the vote type, status, answer type and result mode are cast
 * to enums on each read, and the enum setters write back into those codes. Status and answer type
 * drive the Is… flags, and the locally set IsVoteSuccess alters several of them. Answers and
 * results are joined on AnswerID into ResultItems, and assigning Results also notifies that
 * derived list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalaSoft.MvvmLight;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class VoteFrameData : ObservableObject
    {
        List<Result> _results;

        /// <summary>
        /// This is a public field rather than a property; the JsonProperty attribute still binds it
        /// to the "z" key.
        /// </summary>
        [JsonProperty("z")]
        public int ShowResultTypeID;
        [JsonProperty("t")]
        public int Type { get; set; }
        [JsonIgnore]
        public VoteType VoteType { get { return (VoteType)Type; } }
        [JsonProperty("v")]
        public uint VoteID { get; set; }
        [JsonProperty("s")]
        public int Status { get; set; }
        [JsonIgnore]
        public VoteStatus VoteStatus { get { return (VoteStatus)Status; } set { Status = (int)(value); } }
        [JsonProperty("q")]
        public Question Question { get; set; }
        [JsonProperty("l")]
        public int AnswerLimit { get; set; }
        [JsonProperty("a")]
        public List<Answer>  Answers { get; set; }
        /// <summary>
        /// Answers with AnswerID up to 255 go in the first list and the rest in the second, so ids
        /// 1, 255 and 256 split into {1, 255} and {256}. Each read builds new lists, and both are
        /// null when Answers is null.
        /// </summary>
        [JsonIgnore]
        public List<Answer> DoubleScrollAnswers1 { get { return Answers?.Where(x => x.AnswerID <= 255u).ToList(); } }
        [JsonIgnore]
        public List<Answer> DoubleScrollAnswers2 { get { return Answers?.Where(x => x.AnswerID > 255u).ToList(); } }
        [JsonProperty("r")]
        public List<Result> Results { get { return _results; } set { Set(()=>Results, ref _results, value); RaisePropertyChanged(() => ResultItems); } }
        [JsonIgnore]
        public List<ResultItem> ResultItems { 
            get 
            {
                if (Answers == null || Results == null) 
                    return null;
                // This is an inner join on AnswerID, so unmatched answers and unmatched results
                // are dropped. An answer matched by two results appears twice, and the items
                // follow the order of Answers.
                return Answers.Join(Results, a => a.AnswerID, r => r.AnswerID, (a, r) => new ResultItem { Answer = a, Result = r }).ToList();
            } 
        }
        [JsonProperty("c")]
        public int AnswerTypeID { get; set; }
        [JsonIgnore]
        public AnswerType AnswerType { get { return (AnswerType)AnswerTypeID; } set { AnswerTypeID = (int)value; } }
        [JsonIgnore]
        public ShowResultType ShowResultType { get { return (ShowResultType)ShowResultTypeID; } set { ShowResultTypeID = (int)value; } }
        [JsonProperty("w")]
        public string WaitingText { get; set; }
        [JsonProperty("n")]
        public int MinScore { get; set; }
        [JsonProperty("x")]
        public int MaxScore { get; set; }
        [JsonProperty("d")]
        public int? DefaultScore { get; set; }
        int? _incrementScore;
        /// <summary>
        /// Without a received value the increment is half of MaxScore, using integer division, so a
        /// MaxScore of 5 gives 2. The getter therefore never returns null, and serialization writes
        /// this computed value.
        /// </summary>
        [JsonProperty("i")]
        public int? IncrementScore { get { return _incrementScore ?? (MaxScore/2); } set { _incrementScore = value; } }

        /// <summary>
        /// An alarm status counts as an alarm only until a vote has succeeded.
        /// </summary>
        [JsonIgnore]
        public bool IsVoteAlarm { get { return !IsVoteSuccess && (VoteStatus == SignalR.VoteStatus.VoteAlarm); } }
        /// <summary>
        /// The alarm status also counts as open, so voting stays possible during an alarm.
        /// </summary>
        [JsonIgnore]
        public bool IsVoteOpen { get { return VoteStatus == SignalR.VoteStatus.VoteOpen || VoteStatus == SignalR.VoteStatus.VoteAlarm; } }
        [JsonIgnore]
        public bool IsVoteClosed { get { return VoteStatus == SignalR.VoteStatus.VoteClosed; } }
        bool _isVoteSending;
        [JsonIgnore]
        public bool IsVoteSending { get { return _isVoteSending; } set { Set(() => IsVoteSending, ref _isVoteSending, value); } }
        bool _isYesSelected;
        [JsonIgnore]
        public bool IsYesSelected { get { return _isYesSelected; } set { Set(() => IsYesSelected, ref _isYesSelected, value); } }
        bool _isNoSelected;
        [JsonIgnore]
        public bool IsNoSelected { get { return _isNoSelected; } set { Set(() => IsNoSelected, ref _isNoSelected, value); } }
        /// <summary>
        /// The first answer is treated as No and every other id as Yes. With answers [7, 8], id 7
        /// selects No, while 8 or any unknown id selects Yes. With no answers, both flags keep
        /// their values.
        /// </summary>
        public void UpdateYesNoSelectionState(uint answerId)
        {
            if (Answers == null || Answers.Count == 0)
                return;
            IsNoSelected = Answers[0].AnswerID == answerId;

            IsYesSelected = !IsNoSelected;
        }

        /// <summary>
        /// Results show either when the status says so or, for the after-vote result mode, as soon
        /// as the vote has succeeded.
        /// </summary>
        [JsonIgnore]
        public bool IsVoteResult { get { return VoteStatus == SignalR.VoteStatus.Result || (ShowResultType == SignalR.ShowResultType.AfterVote && IsVoteSuccess); } }
        [JsonIgnore]
        public bool IsCheckInAlarm { get { return VoteStatus == SignalR.VoteStatus.CheckInAlarm; } }
        [JsonIgnore]
        public bool IsCheckInOpen { get { return VoteStatus == SignalR.VoteStatus.CheckInOpen || VoteStatus == SignalR.VoteStatus.CheckInAlarm; } }
        [JsonIgnore]
        public bool IsSimpleSelectAnswer { get { return AnswerType == SignalR.AnswerType.SimpleSelect; } }
        [JsonIgnore]
        public bool IsMultiSelectAnswer { get { return AnswerType == SignalR.AnswerType.MultiSelect; } }
        /// <summary>
        /// Every answer type except YesNo counts as selectable here.
        /// </summary>
        [JsonIgnore]
        public bool IsSelectableAnswer { get { return IsSimpleSelectAnswer || IsMultiSelectAnswer || IsScoreAnswer|| IsScoreButtonsAnswer || IsSimpleScrollAnswer || IsDoubleScrollAnswer; } }
        [JsonIgnore]
        public bool IsYesNoAnswer { get { return AnswerType == SignalR.AnswerType.YesNo; } }
        [JsonIgnore]
        public bool IsScoreAnswer { get { return AnswerType == SignalR.AnswerType.Score; } }
        [JsonIgnore]
        public bool IsScoreButtonsAnswer { get { return AnswerType == SignalR.AnswerType.ScoreButtons; } }
        /// <summary>
        /// Scroll input stays usable before voting opens, as well as while voting is open or in
        /// alarm.
        /// </summary>
        [JsonIgnore]
        public bool IsScrollAnswerEnabled { get { return IsVoteOpen || VoteStatus == VoteStatus.WaitingForVote; } }
        [JsonIgnore]
        public bool IsSimpleScrollAnswer { get { return AnswerType == SignalR.AnswerType.SimpleScroll; } }
        [JsonIgnore]
        public bool IsDoubleScrollAnswer { get { return AnswerType == SignalR.AnswerType.DoubleScroll; } }
        [JsonIgnore]
        public bool IsWaiting { get { return VoteStatus == SignalR.VoteStatus.None || VoteStatus == SignalR.VoteStatus.WaitingForVote || VoteStatus == SignalR.VoteStatus.WaitingForResult; } }
        /// <summary>
        /// These flags compare raw status codes: codes 4 and 5 enable voting, and codes below 3
        /// enable check-in. A successful vote enables voting regardless of status.
        /// </summary>
        [JsonIgnore]
        public bool IsVoteEnabled { get { return IsVoteSuccess || (Status > 3 && Status < 6); } }
        [JsonIgnore]
        public bool IsCheckInEnabled { get { return Status < 3; } }
        /// <summary>
        /// This flag never comes from JSON; it is set only in code, and its setter raises no change
        /// notification.
        /// </summary>
        [JsonIgnore]
        public bool IsVoteSuccess { get; set; }
        /// <summary>
        /// Builds a new list on each read: with MinScore 1 and MaxScore 5 it holds 1 through 5, and
        /// equal bounds give a single button.
        /// </summary>
        [JsonIgnore]
        public List<int> ScoreButtons { get {
                // Enumerable.Range takes a start and a count, not an end, so the count is the
                // number of scores from MinScore to MaxScore. A MaxScore below MinScore - 1 throws.
                return Enumerable.Range(MinScore, MaxScore - MinScore + 1).ToList();
            } }
    }
}
