/*
 * Acts as the app's data access layer. It signs users in through the main mobile service and
 * fetches JSON and XML configuration and binary resources over HTTP. It asks two more mobile
 * service clients for tokens, statuses and statistics, posts messages and ratings to event hub
 * endpoints, and stores and reads a local standalone quiz database. Second-screen content comes in
 * two ways: as SignalR messages, or as a single JSON object fetched from a fallback host when
 * SignalR is not used or fails. Both paths end in CreateSecondContent, which raises
 * ContentReceived. Start configurations are cached per app id by GetStartConfigAsync, and the
 * secondary-content methods act only for app ids already in that cache.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Extensions;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Hub;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.Hierarchical;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Core.Utils;
using ClickerStatus = SELDENOR.Mobile.Core.Models.ClickerStatus;

namespace SELDENOR.Mobile.Core.Services
{
    public class DataService : IDataService
    {
        /// <summary>
        /// Main mobile service wrapper, used for login, logout, user registration and vote results.
        /// The user it signs in is copied into the two extra clients below.
        /// </summary>
        private readonly IMobileService MobileService;
        /// <summary>
        /// Client for the token app; only GetSASTokenAsync calls it. It shares the main service's
        /// auth handler and receives a copy of the main user's id and token.
        /// </summary>
        private readonly IMobileServiceClient MobileTokenService;
        /// <summary>
        /// Client for the status app, used for clicker status, quiz credit, quiz statistics and
        /// standalone game results. It is signed in the same way as the token client.
        /// </summary>
        private readonly IMobileServiceClient MobileStatusService;
        private readonly ISignalRClient SignalRClient;
        private readonly IFileCache FileCache;
        private readonly ConnectionStringUtilityBase _connectionStringUtility;
        /// <summary>
        /// Start configurations keyed by app id. Each key holds whatever GetStartConfigAsync last
        /// stored for it. SubscribeForSecondaryContent and GetSignalRSecondaryContent do nothing
        /// for ids missing here.
        /// </summary>
        private readonly IDictionary<string, AppSettings> _appStartSettings;
        private readonly IApplicationSettings _settings;
        private readonly ICryptoService _cryptoService;

        public DataService(IMobileService mobileService, ISignalRClient signalRClient, IFileCache fileCache, ConnectionStringUtilityBase connectionStringUtility, IApplicationSettings settings, ICryptoService cryptoService)
        {
            // Starts empty; entries are added only by GetStartConfigAsync.
            _appStartSettings = new Dictionary<string, AppSettings>();

            MobileService = mobileService;
            // Whenever the main service reports a newly initialized user, its id and token are
            // copied into both extra clients so their calls carry the same sign-in. The fields are
            // read when the event fires, and if that happens before the clients below exist,
            // InitMobileService receives null and returns without effect.
            MobileService.MobileServiceUserInitialized += (s, e) =>
            {
                InitMobileService(MobileTokenService, e.User);
                InitMobileService(MobileStatusService, e.User);
            };

            MobileTokenService = new MobileServiceClient(Constants.MobileTokenAppUri, mobileService.AuthHandler);
            // Copies a user who is already signed in. A null CurrentUser leaves the client without
            // a user until the event above fires.
            InitMobileService(MobileTokenService, MobileService.CurrentUser);

            MobileStatusService = new MobileServiceClient(Constants.MobileStatusAppUri, mobileService.AuthHandler);
            InitMobileService(MobileStatusService, mobileService.CurrentUser);

            SignalRClient = signalRClient;
            FileCache = fileCache;
            _connectionStringUtility = connectionStringUtility;

            _settings = settings;
            _cryptoService = cryptoService;
        }

        /// <summary>
        /// Signs in through the main service with the given provider and wraps the result in
        /// UserData. That holds the user id, token, provider name and the token expiry read from
        /// the service after the login. Any exception yields null, so callers must treat null as a
        /// failed sign-in.
        /// </summary>
        public async Task<UserData> LoginAsync(MobileServiceAuthenticationProvider provider = MobileServiceAuthenticationProvider.Facebook)
        {
            UserData user = null;

            try
            {
                MobileServiceUser cUser = await MobileService.LoginAsync(provider);

                user = new UserData
                {
                    UserId = cUser.UserId,
                    Token = cUser.MobileServiceAuthenticationToken,
                    Provider = provider.ToString(),
                    AuthTokenExpiry = MobileService.GetAuthenticationTokenExpiry()
                };
            }
            catch (Exception) { }

            return user;
        }

        public UserData Logout()
        {
            // The result is always null, standing in for the now absent user.
            MobileService.Logout();

            return null;
        }

        /// <summary>
        /// Posts the application data as JSON to the userregistration API. The approval flag goes
        /// in the query as bool.ToString text, "True" or "False". Exceptions are caught and
        /// dropped, so the caller gets no sign of whether registration succeeded.
        /// </summary>
        public async Task RegisterUser(ApplicationData applicationData, bool isProfilePhotoApproved)
        {
            try
            {
                JToken jtoken = JToken.FromObject(applicationData);
                Dictionary<string, string> queryDictionary = new Dictionary<string, string>()
                {
                    { "isProfilePhotoApproved", isProfilePhotoApproved.ToString()}
                };

                await MobileService.InvokeApiAsync("userregistration", jtoken, HttpMethod.Post, queryDictionary);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gives the client a new MobileServiceUser built from the given user's id and token rather
        /// than sharing the same object. Returns at once if either argument is null.
        /// </summary>
        private void InitMobileService(IMobileServiceClient mobileService, MobileServiceUser user)
        {
            if (user == null || mobileService == null) { return; }

            mobileService.CurrentUser = new MobileServiceUser(user.UserId)
            {
                MobileServiceAuthenticationToken = user.MobileServiceAuthenticationToken
            };
        }

        /// <summary>
        /// Raised by CreateSecondContent. It is not raised for a null or empty message, but it is
        /// raised with partly filled content when a frame fails to parse.
        /// </summary>
        public event EventHandler<ContentReceivedEventArgs> ContentReceived;

        /// <summary>
        /// Connects to the SignalR host from the app's cached start settings and routes incoming
        /// messages to CreateSecondContent. If setup throws, or the client still reports no
        /// connection two seconds after StartAsync, one object is fetched from the default host
        /// instead. The message handler is attached on every call, and
        /// UnsubscribeFromSecondaryContent removes one attachment.
        /// </summary>
        public async void SubscribeForSecondaryContent(string appId)
        {
            AppSettings appStartSettings;
            if (_appStartSettings.TryGetValue(appId, out appStartSettings))
            {
                try
                {
                    // The callback passed to Create also fetches from the default host; when it
                    // runs is up to the SignalR client.
                    SignalRClient.Create(appStartSettings.SecondScreenSettings.SignalRHost, () =>
                    {
                        SignalR_FallBack(appStartSettings.SecondScreenSettings.DefaultSignalRHost);
                    });
                    SignalRClient.MessageReceived += SignalRClient_MessageReceived;
                    await SignalRClient.StartAsync();
                    // Grace period before checking the connection. A client not connected after
                    // two seconds counts as failed and triggers the fallback fetch.
                    await Task.Delay(2000);
                    if (!SignalRClient.IsConnected)
                    {
                        SignalR_FallBack(appStartSettings.SecondScreenSettings.DefaultSignalRHost);
                    }
                }
                catch
                {
                    SignalR_FallBack(appStartSettings.SecondScreenSettings.DefaultSignalRHost);
                }
            }
        }

        public void UnsubscribeFromSecondaryContent()
        {
            // Detaches the handler before stopping, so no message reaches CreateSecondContent
            // after this point through this subscription.
            SignalRClient.MessageReceived -= SignalRClient_MessageReceived;
            SignalRClient.Stop();
        }

        /// <summary>
        /// Fetches one JSON object from the fallback host through the retry wrapper and hands its
        /// text to CreateSecondContent. A null result becomes a null message, which
        /// CreateSecondContent ignores without raising the event. Being async void, it returns to
        /// its caller before the fetch completes.
        /// </summary>
        private async void SignalR_FallBack(string fallbackSignalRHost)
        {
            object message = await GetObjectWithRetry<object>(fallbackSignalRHost);
            CreateSecondContent(message?.ToString());
        }

        protected void SignalRClient_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            CreateSecondContent(e.Message);
        }

        /// <summary>
        /// Parses the message twice. The first pass reads it as a plain Frame for the type,
        /// shareable flag and hash tag. The second reads it as the frame class for that type to get
        /// its Data payload. For example, a Quote frame yields ImageUrl from PictureURL, plus
        /// Message, PersonName and IsQuote set to true. Types the switch does not list keep only
        /// the common fields.
        /// </summary>
        private void CreateSecondContent(string message)
        {
            string imageUrlFromFrame = string.Empty;
            SecondContent content = new SecondContent();
            try
            {
                // Returning here, inside the try, skips the event at the end as well.
                if (string.IsNullOrEmpty(message)) { return; }
                Frame frame = JsonConvert.DeserializeObject<Frame>(message);
                FrameType frameType = frame.FrameType;
                content.Type = frameType;
                // A missing shareable flag counts as false.
                content.Shareable = frame.Shareable.HasValue && frame.Shareable.Value;
                content.HashTag = frame.HashTag;

                // Sent for every message that parses as a Frame, before its type-specific data is
                // read, so listeners learn the type even if the second parse throws.
                Messenger.Default.Send(new ContentReceivedMessage(frameType));

                switch (frameType)
                {
                    case FrameType.FullPageImage:
                        FullPageImageFrame fullPageImageFrame = JsonConvert.DeserializeObject<FullPageImageFrame>(message);
                        imageUrlFromFrame = fullPageImageFrame.Data.PictureURL;
                        break;
                    case FrameType.Message:
                        MessageFrame messageFrame = JsonConvert.DeserializeObject<MessageFrame>(message);
                        content.Message = messageFrame.Data.Message;
                        break;
                    case FrameType.Quote:
                        QuoteFrame quoteFrame = JsonConvert.DeserializeObject<QuoteFrame>(message);
                        imageUrlFromFrame = quoteFrame.Data.PictureURL;
                        content.Message = quoteFrame.Data.Message;
                        content.PersonName = quoteFrame.Data.PersonName;
                        content.IsQuote = true;
                        break;
                    case FrameType.Standard:
                        StandardFrame standardFrame = JsonConvert.DeserializeObject<StandardFrame>(message);
                        imageUrlFromFrame = standardFrame.Data.PictureURL;
                        content.Message = standardFrame.Data.Message;
                        break;
                    case FrameType.Video:
                        VideoFrame videoFrame = JsonConvert.DeserializeObject<VideoFrame>(message);
                        // Video frames set ImageUrl directly. They leave imageUrlFromFrame empty,
                        // so the assignment after the try does not replace this picture.
                        content.MediaUrl = videoFrame.Data.VideoURL;
                        content.ImageUrl = videoFrame.Data.PictureURL;
                        content.Message = videoFrame.Data.Title;
                        break;
                    case FrameType.Vote:
                        VoteFrame voteFrame = JsonConvert.DeserializeObject<VoteFrame>(message);
                        content.VoteData = voteFrame.Data;
                        content.AppRatingDelay = voteFrame.AppRatingDelay;
                        break;
                    case FrameType.WebView:
                        WebViewFrame webViewFrame = JsonConvert.DeserializeObject<WebViewFrame>(message);
                        // Only a URL that Uri accepts as well-formed, relative or absolute, is
                        // passed on; otherwise WebViewUrl stays unset.
                        if (Uri.IsWellFormedUriString(webViewFrame.Data.URL, UriKind.RelativeOrAbsolute))
                        {
                            content.WebViewUrl = webViewFrame.Data.URL;
                        }
                        break;
                    case FrameType.Clicker:
                        ClickerFrame clickerFrame = JsonConvert.DeserializeObject<ClickerFrame>(message);
                        content.ClickerData = clickerFrame.Data;
                        break;
                    case FrameType.Quiz:
                        QuizFrame quizFrame = JsonConvert.DeserializeObject<QuizFrame>(message);
                        content.QuizData = quizFrame.Data;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

            // Image URLs from full page, quote and standard frames are applied here, outside the
            // try. An empty value leaves ImageUrl as it was, such as a video frame's picture.
            if (!string.IsNullOrEmpty(imageUrlFromFrame))
            {
                content.ImageUrl = imageUrlFromFrame;
            }
            // Runs even after a parse exception, carrying whatever fields were set before the
            // failure.
            ContentReceived?.Invoke(this, new ContentReceivedEventArgs(content));
        }

        /// <summary>
        /// Skips SignalR and fetches the current content straight from the default host in the
        /// cached start settings. It does nothing for an app id not in the cache. The fetch runs in
        /// an async void method, so this returns before the content arrives, and the result comes
        /// later through ContentReceived.
        /// </summary>
        public void GetSignalRSecondaryContent(string appId)
        {
            AppSettings appStartSettings;
            if (_appStartSettings.TryGetValue(appId, out appStartSettings))
            {
                SignalR_FallBack(appStartSettings.SecondScreenSettings.DefaultSignalRHost);
            }
        }

        /// <summary>
        /// Loops until a start configuration is obtained, so the task does not complete while every
        /// source keeps failing. With forceGet false, a cached non-null entry ends the loop without
        /// a request. Otherwise a URL template is picked at random and filled with the app id and
        /// "qa" or "production". The fetched result is cached under the app id. After a null result
        /// or an exception, the loop waits a random 500 to 1999 milliseconds and picks a template
        /// again.
        /// </summary>
        public async Task<AppSettings> GetStartConfigAsync(string appID = Constants.MainAppID, bool forceGet = true)
        {
            AppSettings startConfig = null;
            var random = new Random();

            do
            {
                try
                {
                    if (!forceGet)
                    {
                        _appStartSettings.TryGetValue(appID, out startConfig);
                    }

                    if (startConfig == null)
                    {
                        string startConfigUrl;
                        // The upper bound of Random.Next is exclusive, so with n templates the
                        // index runs from 0 to n-1.
                        var appStartConfigUrlindex = random.Next(0, Constants.StartConfigURLs.Length);
                        startConfigUrl = string.Format(Constants.StartConfigURLs[appStartConfigUrlindex], appID, AppStartRepository.IsQAMode ? "qa" : "production");
                        startConfig = await GetJsonObject<AppSettings>(startConfigUrl);
                        // A null result is stored as well. The loop then runs again, and the
                        // cached null does not end it because startConfig stays null.
                        _appStartSettings[appID] = startConfig;
                    }
                }
                catch (Exception)
                {
                }

                if (startConfig == null)
                {
                    await Task.Delay(random.Next(500, 2000));
                }                                
            }
            while (startConfig == null);

            return startConfig;
        }

        /// <summary>
        /// Resolves the link through AppSettingsSource, fetches the gallery through the retry
        /// wrapper and passes it to GalleryService to randomize elements and remove unknown
        /// functions. It then loads the advertisement XML configs for the elements. A null or empty
        /// url throws ArgumentNullException; a failed fetch returns null.
        /// </summary>
        public async Task<GalleryConfig> GetGalleryConfig(string url, DeviceIdiom deviceIdiom)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            AppSettingsSource configSettingSource = new AppSettingsSource(url);
            var galleryConfig = await GetObjectWithRetry<GalleryConfig>(configSettingSource.Link);
            if (galleryConfig != null)
            {
                GalleryService.RandomizeGalleryElements(galleryConfig);
            }
            if (galleryConfig != null)
            {
                GalleryService.RemoveUnknownFunctions(galleryConfig);
            }
            // Blocks until every element's XML fetch has finished. A null gallery passes null
            // here, which returns at once.
            DownloadGemiusConfigForGalleryElements(galleryConfig?.GalleryItems, deviceIdiom);
            return galleryConfig;
        }

        /// <summary>
        /// After the fetch, each item is given the configuration's LayoutType, so items carry the
        /// layout themselves. A null config or a null item list is returned unchanged.
        /// </summary>
        public async Task<HierarchicalConfig> GetHierarchicalConfigAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            AppSettingsSource configSettingSource = new AppSettingsSource(url);
            HierarchicalConfig config = await GetObjectWithRetry<HierarchicalConfig>(configSettingSource.Link);
            if (config?.HierarchicalItems != null)
            {
                foreach (var element in config.HierarchicalItems)
                {
                    element.LayoutType = config.LayoutType;
                }
            }
            return config;
        }

        public async Task<VoteFrameData> GetAppPollConfigAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            AppSettingsSource configSettingSource = new AppSettingsSource(url);
            VoteFrameData config = await GetObjectWithRetry<VoteFrameData>(configSettingSource.Link);

            return config;
        }

        public async Task<CommentConfig> GetAppCommentConfigAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            AppSettingsSource configSettingSource = new AppSettingsSource(url);
            var config = await GetObjectWithRetry<CommentConfig>(configSettingSource.Link);

            return config;
        }

        public async Task<DesignConfig> GetAppDesignConfigAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            AppSettingsSource configSettingSource = new AppSettingsSource(url);
            DesignConfig designConfig = null;
            // Fetched as a raw JObject first so the original JSON text can be kept in JsonString
            // next to the typed DesignConfig. A failed fetch returns null.
            var jObject = await GetObjectWithRetry<JObject>(configSettingSource.Link);
            if (jObject != null)
            {
                designConfig = jObject.ToObject<DesignConfig>();
                designConfig.JsonString = jObject.ToString();
            }
            return designConfig;
        }

        public async Task<Dictionary<string, string>> GetAppDictionaryAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            // Unlike the other config getters, the url is used as is and not resolved through
            // AppSettingsSource.
            return await GetObjectWithRetry<Dictionary<string, string>>(url);
        }

        /// <summary>
        /// Builds the query parameters by token type and calls the sas API on the token client
        /// through the retry helper. Comment tokens send the id as appid, and quiz tokens send it
        /// as quizId with an optional gameId; the other listed types send it as id. For example,
        /// Comment with appFunctionId 7 sends mode=comment, appid=id and appFunctionId=7. A type
        /// not listed sends no parameters. The method returns null on failure or a null response.
        /// </summary>
        public async Task<SASResult> GetSASTokenAsync(string id, SASTokenType type, uint? appFunctionId = null, uint? gameId = null)
        {
            SASResult result = null;
            try
            {

                var parameters = new Dictionary<string, string>();
                switch (type)
                {
                    case SASTokenType.CheckIn:
                        parameters["mode"] = "checkin";
                        parameters["id"] = id;
                        break;
                    case SASTokenType.Vote:
                        parameters["mode"] = "vote";
                        parameters["id"] = id;
                        break;
                    case SASTokenType.Comment:
                        parameters["mode"] = "comment";
                        parameters["appid"] = id;
                        if (appFunctionId.HasValue)
                        {
                            parameters["appFunctionId"] = appFunctionId.ToString();
                        }
                        break;
                    case SASTokenType.Clicker:
                        parameters["mode"] = "clicker";
                        parameters["id"] = id;
                        break;
                    case SASTokenType.Quiz:
                        parameters["mode"] = "quiz";
                        if (gameId.HasValue)
                        {
                            parameters["gameId"] = gameId.Value.ToString();
                        }
                        parameters["quizId"] = id;
                        break;
                    default:
                        break;
                }

                result = await AsyncTaskUtil.RetryActionRandomizedExponentialAsync(async () =>
                {
                    // The parameters dictionary is built once and reused by every attempt.
                    var response = await MobileTokenService.InvokeApiAsync("sas", HttpMethod.Get, parameters);
                    if (response != null)
                    {
                        return JsonConvert.DeserializeObject<SASResult>(response.ToString());
                    }
                    return null;
                }, 10, 500, 1.02, 0.35);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Posts the message to the address carried inside the SAS token, with the token itself as
        /// the Authorization header, retried through the helper. The address is the sr= value of
        /// the URL-decoded token up to the next ampersand; a token decoding to sr=X&amp;sig=Y posts
        /// to X. An empty token makes each attempt return false without a request. The result is
        /// true only for a success status.
        /// </summary>
        public async Task<bool> SendMessageToEventHubAsync(string token, string message)
        {
            bool result = false;
            try
            {
                result = await AsyncTaskUtil.RetryActionRandomizedExponentialAsync(async () =>
                {
                    if (string.IsNullOrEmpty(token)) { return false; }

                    /* Hack to get URI from Token */
                    Match t = Regex.Match(WebUtility.UrlDecode(token), "sr=(?<uri>[^&]*)");
                    string requestUri = t.Groups["uri"].Value;
                    HttpClient httpClient = new HttpClient();

                    httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/atom+xml");
                    httpClient.DefaultRequestHeaders.AcceptCharset.TryParseAdd("utf8");

                    // TryAddWithoutValidation is used because the raw token is not in a form the
                    // typed header parser would accept.
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
                    HttpResponseMessage response = await httpClient.PostAsync(requestUri, new StringContent(message));

                    return response.IsSuccessStatusCode;
                }, 100, 500, 1.2, 0.35);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Serializes the rating as UTF-8 JSON and posts it once, without retries, to the hub
        /// connection string from RatingHubConnectionStringProvider. The request is authorised by a
        /// SAS token that _connectionStringUtility builds from the same provider. The response is
        /// not inspected, and exceptions are caught and dropped.
        /// </summary>
        public async Task SendRatingToEventHubAsync(AppRating rating)
        {
            try
            {
                RatingHubConnectionStringProvider ratingHubConnectionStringProvider = new RatingHubConnectionStringProvider();
                var connectionData = ratingHubConnectionStringProvider.GetConnectionData();
                string uri = connectionData.HubConnectionString;
                string sasToken = _connectionStringUtility.GetSasToken(ratingHubConnectionStringProvider, 5);

                using (HttpClient httpClient = new HttpClient())
                {
                    string content = JsonConvert.SerializeObject(rating);
                    httpClient.DefaultRequestHeaders.Add("Authorization", sasToken);
                    await httpClient.PostAsync(uri, new StringContent(content, Encoding.UTF8, "application/json"));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls voteresult on the main service; returns null if the call or the parse throws,
        /// including when the response is null.
        /// </summary>
        public async Task<IEnumerable<Result>> GetVoteResultsAsync(uint voteId)
        {
            var parameters = new Dictionary<string, string>()
            {
                {"voteid", voteId.ToString() }
            };

            try
            {
                return JsonConvert.DeserializeObject<IEnumerable<Result>>((await MobileService.InvokeApiAsync("voteresult", HttpMethod.Get, parameters)).ToString());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the local file name cached for url, downloading and saving the file first when
        /// the cache has none. The cache lifetime passed on is the second tuple item from
        /// GetResourceAsync: the response's max-age, or the default. A null or empty url throws
        /// ArgumentNullException.
        /// </summary>
        public async Task<string> GetCachedFileNameAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            /* First, try to get from cache */
            string fileName = await FileCache.GetFileNameAsync(url);

            /* If not found. Get from web */
            if (fileName == null)
            {
                Tuple<byte[], int> item = await GetResourceAsync(url);
                // After failed attempts GetResourceAsync returns a null array, so this check also
                // covers a failed download; in that case null is returned and nothing is cached.
                if (item.Item1 != null && item.Item1.Length > 0)
                {
                    await FileCache.SaveFileAsync(url, item.Item1, item.Item2);
                    fileName = await FileCache.GetFileNameAsync(url);
                }
            }

            return fileName;
        }

        /// <summary>
        /// No retries here. A null response makes response.ToString throw, and the catch turns that
        /// into a null status.
        /// </summary>
        public async Task<ClickerStatus> GetClickerStatusAsync(uint clickerId)
        {
            ClickerStatus status = null;

            var parameters = new Dictionary<string, string>()
            {
                {"id", clickerId.ToString() }
            };
            try
            {
                var response = await MobileStatusService.InvokeApiAsync("clicker", HttpMethod.Get, parameters);

                status = JsonConvert.DeserializeObject<ClickerStatus>(response.ToString());
            }
            catch (Exception)
            {

            }
            return status;
        }

        /// <summary>
        /// Returns the credit from quizcredit, retried through the helper. A result of 0 looks the
        /// same to the caller whether the server returned zero or every attempt failed.
        /// </summary>
        public async Task<uint> GetQuizStatusAsync(uint gameId, uint quizId)
        {
            uint status = 0;

            try
            {
                status = await AsyncTaskUtil.RetryActionRandomizedExponentialAsync(async () =>
                {
                    var parameters = new Dictionary<string, string>()
                    {
                        {"gameId", gameId.ToString() },
                        {"quizId", quizId.ToString() }
                    };
                    var response = await MobileStatusService.InvokeApiAsync("quizcredit", HttpMethod.Get, parameters);
                    return JsonConvert.DeserializeObject<uint>(response.ToString());
                }, 10, 500, 1.02, 0.35);
            }
            catch (Exception)
            {
            }

            return status;
        }

        /// <summary>
        /// Single attempt without retries; returns null on any failure.
        /// </summary>
        public async Task<IEnumerable<QuizResult>> GetQuizStatisticsAsync(uint gameId, uint quizId)
        {
            IEnumerable<QuizResult> quizResult = null;

            var parameters = new Dictionary<string, string>
            {
                 {"gameId", gameId.ToString()},
                 {"quizId", quizId.ToString() }
            };
            try
            {
                var response = await MobileStatusService.InvokeApiAsync("quizstatistics", HttpMethod.Get, parameters);
                    
                quizResult  = JsonConvert.DeserializeObject<IEnumerable<QuizResult>>(response.ToString());
            }
            catch (Exception)
            {
            }

            return quizResult;
        }

        public IEnumerable<Answer> GetQuizAnswersById(uint id) => _settings.GetQuizAnswersById(id);

        /// <summary>
        /// Replaces the stored answers outright when the count differs from the new list, which
        /// includes the first save for a quiz. With equal counts it updates the stored answers in
        /// place, matched by AnswerID. An id in wrongAnswerIds is marked wrong with credit 0, and
        /// any other id takes the new credit. Example: stored ids 1 and 2, new credits 5 and 3,
        /// wrong ids {2} give answer 1 credit 5, and answer 2 is marked wrong with credit 0.
        /// </summary>
        public void AddOrUpdateQuizAnswersById(uint id, IEnumerable<Answer> answers, IList<uint> wrongAnswerIds = null)
        {
            var answersStored = GetQuizAnswersById(id);

            // Nothing is stored for a quiz seen for the first time.
            var storedAnswers = (answersStored as IList<Answer>) ?? answersStored?.ToList() ?? new List<Answer>();
            // ToList runs only when the sequence is not already an IList.
            var updatedAnswers = (answers as IList<Answer>) ?? answers.ToList();

            if (storedAnswers.Count != updatedAnswers.Count)
            {
                _settings.SetQuizAnswersById(id, updatedAnswers);
                return;
            }
            
            foreach (Answer storedAnswer in storedAnswers)
            {
                var updatedAnswer = updatedAnswers.FirstOrDefault(x => x.AnswerID == storedAnswer.AnswerID);
                if (updatedAnswer != null)
                {
                    // A null wrongAnswerIds, or an id not in it, sets IsWrongAnswer back to false.
                    // Stored answers with no matching id in the new list keep their values.
                    storedAnswer.IsWrongAnswer = wrongAnswerIds != null && wrongAnswerIds.Contains(updatedAnswer.AnswerID);
                    storedAnswer.Credit = storedAnswer.IsWrongAnswer ? 0 : updatedAnswer.Credit;
                }
            }

            _settings.SetQuizAnswersById(id, storedAnswers);
        }

        /// <summary>
        /// Downloads the quiz database and writes its bytes, as received, to a per-app file in the
        /// local storage folder. Each attempt returns false for a non-success status; any exception
        /// leaves the result false. GetRandomStandaloneQuizzes decrypts these bytes when reading
        /// them.
        /// </summary>
        public async Task<bool> UpdateStandaloneQuizGameDatabase(string url, string appId)
        {
            bool result = false;
            try
            {
                result = await AsyncTaskUtil.RetryActionRandomizedExponentialAsync(async () =>
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd("SELDENOR.Mobile.Core/1.0");
                        var webResponse = await httpClient.GetAsync(url);
                        if (webResponse.IsSuccessStatusCode)
                        {
                            byte[] webResponseResult = await webResponse.Content.ReadAsByteArrayAsync();

                            // The folder is opened or created, and the file is recreated before
                            // writing, so new bytes never mix with those of an older database.
                            using (var fileStream =
                                await (await (await FileSystem.Current.LocalStorage.CreateFolderAsync(Constants.StandaloneQuizGameDatabaseFolderName,
                                    CreationCollisionOption.OpenIfExists)).CreateFileAsync(GetStandaloneDatabaseFileName(appId),
                                    CreationCollisionOption.ReplaceExisting)).OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                            {
                                await fileStream.WriteAsync(webResponseResult, 0, webResponseResult.Length);
                            }

                            return true;
                        }

                        return false;
                    }
                }, 3, 500, 1.05, 0.35);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Reads the per-app database file and decrypts it through the crypto service into JSON. It
        /// keeps the quizzes whose Level equals level and asks
        /// TryGetDistinctRandomStandaloneQuizzes for requestedCount of them, two by default. The
        /// method returns null when the file cannot be opened, when decryption gives an empty
        /// string, or when anything throws.
        /// </summary>
        public async Task<IEnumerable<StandaloneGameQuiz>> GetRandomStandaloneQuizzes(string appId, uint level,
            uint requestedCount = 2)
        {
            try
            {
                var quizDBFileName = GetStandaloneDatabaseFileName(appId);
                var quizFolder = await FileSystem.Current.LocalStorage.GetFolderAsync(Constants.StandaloneQuizGameDatabaseFolderName);
                var quizFile = await quizFolder.GetFileAsync(quizDBFileName);
                if (quizFile != null)
                {
                    byte[] fileBytes;
                    using (var ms = await quizFile.OpenAsync(PCLStorage.FileAccess.Read))
                    using (var memoryStream = new MemoryStream())
                    {
                        // CopyTo runs synchronously on the opened file stream before the bytes go
                        // to the decryptor.
                        ms.CopyTo(memoryStream);
                        fileBytes = memoryStream.ToArray();
                    }
                    var json = _cryptoService.Decrypt(fileBytes, "Random");
                    if (!string.IsNullOrEmpty(json))
                    {
                        var masterQuizList = JsonConvert.DeserializeObject<IEnumerable<StandaloneGameQuiz>>(json);
                        var filteredByLevel = masterQuizList.Where(q => q.Level == level);
                        return filteredByLevel.TryGetDistinctRandomStandaloneQuizzes(requestedCount, null);
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Posts the game result to StandaloneGSResult on the status client, with OB set to 0 in QA
        /// mode and 1 otherwise, and returns the server's boolean reply. It is retried through the
        /// helper and returns false on failure.
        /// </summary>
        public async Task<bool> SendStandaloneGSResultAsync(string appId, Guid gameId, uint credit, uint numberOfRightAnswers, uint timeSeconds)
        {
            bool result = false;
            try
            {
                result = await AsyncTaskUtil.RetryActionRandomizedExponentialAsync(async () =>
                {
                    var json = JToken.FromObject(new StandaloneGSResult
                    {
                        AppId = appId,
                        GameGUID = gameId,
                        OB = AppStartRepository.IsQAMode ? 0 : 1,
                        Credit = credit,
                        NumberOfRightAnswers = numberOfRightAnswers,
                        TimeSeconds = timeSeconds,
                    });
                    var response = await MobileStatusService.InvokeApiAsync("StandaloneGSResult", json);
                    // A reply that cannot convert to a boolean throws inside the retried action.
                    return response.ToObject<bool>();
                }, 5, 500, 1.05, 0.35);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// A null or empty url throws ArgumentNullException; download failures do not throw and
        /// come back as a null byte array.
        /// </summary>
        public async Task<Tuple<byte[], int>> GetResourceAsync(string url)
        {
            if (string.IsNullOrEmpty(url)) { throw new ArgumentNullException(nameof(url)); }
            return await GetBytesWithRetry(url);
        }

        /// <summary>
        /// Wraps GetJsonObject in AsyncTaskUtil.RetryActionAsync. When the helper finally throws,
        /// it returns default(T), which is null for the reference types used in this class.
        /// </summary>
        private async Task<T> GetObjectWithRetry<T>(string url)
        {
            T retVal = default(T);
            try
            {
                retVal = await AsyncTaskUtil.RetryActionAsync(async () =>
                {
                    return await GetJsonObject<T>(url);
                }, 100, 500, 10000);
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Returns the body bytes and a cache lifetime in seconds. The lifetime is the response's
        /// Cache-Control max-age when present, otherwise Constants.DefaultFileCacheExpirySeconds. A
        /// max-age of 90 seconds gives 90, and any fraction is truncated by the int cast. If every
        /// attempt fails, the starting tuple with null bytes and the default lifetime is returned.
        /// </summary>
        private async Task<Tuple<byte[], int>> GetBytesWithRetry(string url)
        {
            Tuple<byte[], int> tupleResponse = new Tuple<byte[], int>(null, Constants.DefaultFileCacheExpirySeconds);
            try
            {
                tupleResponse = await AsyncTaskUtil.RetryActionRandomizedExponentialAsync(async () =>
                {
                    HttpClient httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd("SELDENOR.Mobile.Core/1.0");
                    var response = await httpClient.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        byte[] retVal = await response.Content.ReadAsByteArrayAsync();
                        int numberOfSeconds = Constants.DefaultFileCacheExpirySeconds;
                        try
                        {
                            // The inner try keeps a header problem from discarding bytes already
                            // read; the default lifetime is kept instead.
                            var cacheInSeconds = response.Headers.CacheControl?.MaxAge;
                            if (cacheInSeconds.HasValue)
                            {
                                numberOfSeconds = (int)cacheInSeconds.Value.TotalSeconds;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        return new Tuple<byte[], int>(retVal, numberOfSeconds);
                    }
                    else
                    {
                        // Throwing instead of returning makes a bad status count as a failed
                        // attempt for the retry helper.
                        throw new HttpRequestException("Unsuccessful http request. Statuscode:" + response.StatusCode);
                    }
                }, 8, 1000, 1.04, 0.4);
            }
            catch (Exception)
            {
            }
            return tupleResponse;
        }

        /// <summary>
        /// Appends a time stamp to the url through AppSettingsSource.GetTimeStampedUrl before the
        /// GET. The body is deserialized whatever the status code, so a body that is not valid JSON
        /// for T throws to the caller.
        /// </summary>
        private async Task<T> GetJsonObject<T>(string url)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd("SELDENOR.Mobile.Core/1.0");

            url = Models.Config.AppSettingsSource.GetTimeStampedUrl(url);

            var httpResponseMessage = await httpClient.GetAsync(url);
            return JsonConvert.DeserializeObject<T>(await httpResponseMessage.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Downloads the XML as a string and deserializes it with an XmlSerializer for T. A
        /// deserialization error yields default(T), while download errors, including the exception
        /// GetStringAsync raises for a non-success status, reach the caller.
        /// </summary>
        public async Task<T> GetXmlObject<T>(string url)
        {
            T ret = default(T);
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/xml");
            var stringresponse = await httpClient.GetStringAsync(url);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (TextReader reader = new StringReader(stringresponse))
                try
                {
                    ret = (T)serializer.Deserialize(reader);
                }
                catch
                {
                }
            return ret;
        }

        /// <summary>
        /// Starts one task for each element that has an advertisement config URL and stores each
        /// parsed config on its element. Tablet and desktop idioms use the tablet URL; all other
        /// idioms use the mobile URL. A failed fetch leaves that element's config unchanged. Unwrap
        /// makes each stored task stand for the whole async lambda, so WaitAll waits for the
        /// downloads to finish, not just for them to start.
        /// </summary>
        private void DownloadGemiusConfigForGalleryElements(IEnumerable<GalleryElement> galleryElements, DeviceIdiom deviceIdiom)
        {
            if (galleryElements == null) { return; }
            List<Task> tasks = new List<Task>();
            foreach (GalleryElement galleryElement in galleryElements)
            {
                string configUrl = (deviceIdiom == DeviceIdiom.Tablet || deviceIdiom == DeviceIdiom.Desktop) ? galleryElement.AdvertisementCodeTablet : galleryElement.AdvertisementCodeMobile;

                if (!string.IsNullOrEmpty(configUrl))
                {
                    var t = Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                            var gemiusConfig = await GetXmlObject<GemiusConfig>(configUrl);
                            galleryElement.GemiusConfig = gemiusConfig;
                        }
                        catch (Exception)
                        {
                        }
                    }).Unwrap();
                    tasks.Add(t);
                }
            }
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Downloads an XML document and returns the text of the first element named url, with no
        /// namespace, found anywhere in it. It returns null when there is none or when the download
        /// or parse throws.
        /// </summary>
        public async Task<string> GetVideoURLAsync(string url)
        {
            string theUrl = null;
            try
            {
                string response = await new HttpClient().GetStringAsync(url);
                StringReader sr = new StringReader(response);
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    Async = true
                };
                using (XmlReader streamReader = XmlReader.Create(sr, settings))
                {
                    await streamReader.MoveToContentAsync();
                    // SetLineInfo only adds position data. The list holds every url element's text
                    // in document order, and only the first is used.
                    var list = XDocument.Load(streamReader, LoadOptions.SetLineInfo).Descendants("url").Select(o => o.Value).ToList();
                    theUrl = list.FirstOrDefault();
                    return theUrl;
                }
            }
            catch (Exception)
            {
            }

            return theUrl;
        }

        /// <summary>
        /// Per-app database name: the shared base name, a hyphen, the app id and .bin; app id 42
        /// gives the base name followed by -42.bin.
        /// </summary>
        private string GetStandaloneDatabaseFileName(string appId)
        {
            return string.Format("{0}-{1}.bin", Constants.StandaloneQuizGameDatabaseFileName, appId);
        }
    }
}
