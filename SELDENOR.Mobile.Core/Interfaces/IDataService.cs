/*
 * Declares the app's data gateway. It covers sign-in, sign-out and user registration, and live
 * secondary content for a show. It also covers config downloads by URL, SAS tokens and event-hub
 * sends, and vote, clicker and quiz status. The rest covers stored quiz answers, the standalone
 * quiz database and video URLs. Logout, the subscription calls, GetSignalRSecondaryContent and the
 * quiz-answer accessors are synchronous; every other call returns a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.Hierarchical;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IDataService
    {
        /// <summary>
        /// Each received SecondContent arrives wrapped in ContentReceivedEventArgs.
        /// </summary>
        event EventHandler<ContentReceivedEventArgs> ContentReceived;
        /// <summary>
        /// Called with no argument, the login uses the Facebook provider.
        /// </summary>
        Task<UserData> LoginAsync(MobileServiceAuthenticationProvider provider = MobileServiceAuthenticationProvider.Facebook);
        UserData Logout();
        Task RegisterUser(ApplicationData applicationData, bool isProfilePhotoApproved);
        void SubscribeForSecondaryContent(string appId);
        void UnsubscribeFromSecondaryContent();
        void GetSignalRSecondaryContent(string appId);
        /// <summary>
        /// The app id defaults to Constants.MainAppID, and forceGet defaults to false.
        /// </summary>
        Task<AppSettings> GetStartConfigAsync(string appID = Constants.MainAppID, bool forceGet = false);
        Task<GalleryConfig> GetGalleryConfig(string url, DeviceIdiom deviceIdiom);
        Task<HierarchicalConfig> GetHierarchicalConfigAsync(string url);
        Task<VoteFrameData> GetAppPollConfigAsync(string url);
        Task<CommentConfig> GetAppCommentConfigAsync(string url);
        Task<DesignConfig> GetAppDesignConfigAsync(string url);
        Task<Dictionary<string, string>> GetAppDictionaryAsync(string url);
        /// <summary>
        /// The type is one of CheckIn, Vote, Comment, Clicker or Quiz. appFunctionId and gameId are
        /// optional and default to null.
        /// </summary>
        Task<SASResult> GetSASTokenAsync(string id, SASTokenType type, uint? appFunctionId = null, uint? gameId = null);
        Task<bool> SendMessageToEventHubAsync(string token, string message);
        Task SendRatingToEventHubAsync(AppRating rating);
        Task<IEnumerable<Result>> GetVoteResultsAsync(uint voteId);
        Task<string> GetCachedFileNameAsync(string url);
        Task<Models.ClickerStatus> GetClickerStatusAsync(uint clickerId);
        Task<uint> GetQuizStatusAsync(uint gameId, uint quizId);
        Task<IEnumerable<QuizResult>> GetQuizStatisticsAsync(uint gameId, uint quizId);
        IEnumerable<Answer> GetQuizAnswersById(uint id);
        /// <summary>
        /// wrongAnswerIds is optional and defaults to null.
        /// </summary>
        void AddOrUpdateQuizAnswersById(uint id, IEnumerable<Answer> answers, IList<uint> wrongAnswerIds = null);
        Task<bool> UpdateStandaloneQuizGameDatabase(string url, string appId);
        /// <summary>
        /// When no count is given, two quizzes are requested for the level.
        /// </summary>
        Task<IEnumerable<StandaloneGameQuiz>> GetRandomStandaloneQuizzes(string appId, uint level, uint requestedCount = 2);
        /// <summary>
        /// Here the game is identified by a Guid, while the quiz status calls take uint game ids.
        /// </summary>
        Task<bool> SendStandaloneGSResultAsync(string appId, Guid gameId, uint credit, uint numberOfRightAnswers, uint timeSeconds);
        Task<string> GetVideoURLAsync(string url);
    }
}
