/*
 * Declares the store for settings kept on the device. The signed-in user, push state, check-ins
 * and rating date are properties. Other values are read and written through method pairs keyed by
 * a vote, clicker, quiz, game or app id.
 */
using System;
using System.Collections.Generic;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.SignalR;

namespace SELDENOR.Mobile.Core.Interfaces
{
    /// <summary>
    /// Settings kept on the device between runs.
    /// </summary>
    public interface IApplicationSettings
    {
        UserData CurrentUser { get; set; }
        /// <summary>
        /// The interface offers only a getter, so callers can read this id but cannot assign it
        /// here.
        /// </summary>
        Guid? PushNotificationInstallationId { get; }
        Dictionary<string, bool> PushNotifications { get; set; }
        IDictionary<uint, bool> AppCheckIns { get; set; }
        DateTime? RatingDate { get; set; }
        DesignConfig GetAppDesignById(string id);
        void SetAppDesignById(string id, DesignConfig value);
        uint[] GetAppVotesById(uint voteId);
        void SetAppVotesById(uint voteId, uint[] answerIds);
        AppDictionary GetAppDictionary();
        void SetAppDictionary(AppDictionary value);
        uint GetClickerClickCountById(uint id);
        void SetClickerClickCountById(uint id, uint count);
        DateTime? GetQuizDatabaseModifiedAt(string appId);
        void SetQuizDatabaseModifiedAt(string appId, DateTime? date);
        DateTime GetQuizExpirationById(uint id);
        void SetQuizExpirationById(uint id, DateTime expirationValue);
        /// <summary>
        /// Unlike its neighbours, this read has no matching setter.
        /// </summary>
        TimeSpan GetQuizValidityById(uint id);
        IEnumerable<Answer> GetQuizAnswersById(uint id);
        void SetQuizAnswersById(uint id, IEnumerable<Answer> answers);
        bool? IsQuizActive(uint id);
        /// <summary>
        /// The id is nullable and isActive defaults to true, so SetActiveQuiz(5) marks quiz 5 as
        /// active.
        /// </summary>
        void SetActiveQuiz(uint? id, bool isActive = true);
        TimeSpan GetGameTimeById(uint gameId);
        void AddOrUpdateGameTime(uint gameId, TimeSpan time);
        /// <summary>
        /// Takes no game id and returns a pair of uints, while the matching setter takes a nullable
        /// game id.
        /// </summary>
        Tuple<uint, uint> GetAvailableCredit();
        void SetAvailableCreditByGame(uint? gameId, uint credit);
        TimeSpan? GetClosedQuizElapsedTimeById(uint quizId);
        void SetClosedQuizElapsedTimeById(uint quizId, TimeSpan time);
        void SetMaxSuccessQuizByGame(uint? gameId, uint successQuizNumber);
        Tuple<uint, uint> GetMaxSuccessQuiz();
        StandaloneGame GetActiveStandaloneGameByAppId(string appId);
        void SetActiveStandaloneGameByAppId(string appId, StandaloneGame game);
    }
}
