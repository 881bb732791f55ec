/*
 * Holds the app's fixed configuration in one static class. It covers notification and rating hub
 * names with their connection strings, service base addresses, the start-config address templates
 * and the auth token lifetime. It also holds store rating links, image design version, file cache
 * settings, analytics ids, social login ids, local quiz database names and cipher settings. Every
 * member except StartConfigURLs is a compile-time const, so its value is copied into each calling
 * assembly when that assembly is built.
 */
namespace SELDENOR.Mobile.Core.Utils
{
    public static class Constants
    {
        #region Hub
        public const string NotificationHubName = "tv2liveapp-hub";

        /// <summary>
        /// This name also appears as the EntityPath value in RatingHubConnectionString.
        /// </summary>
        public const string RatingHubName = "tv2live";

        /// <summary>
        /// Both connection strings use the semicolon-separated key=value form with Endpoint,
        /// SharedAccessKeyName and SharedAccessKey; the rating one adds EntityPath to name one
        /// entity inside that namespace.
        /// </summary>
        public const string PushHubConnectionString =
            "Endpoint=sb://push-namespace.example/;SharedAccessKeyName=TV2LiveApp;SharedAccessKey=<push-hub-shared-access-key>";

        public const string RatingHubConnectionString =
            "Endpoint=sb://rating-namespace.example/;SharedAccessKeyName=tv2live140;SharedAccessKey=<rating-hub-shared-access-key>;EntityPath=tv2live";

        /// <summary>
        /// Register your app in the developer console https://console.developers.google.com using the API Manager
        /// Get a Server key and the Sender ID
        /// Put the Server key to the Azure Portal/Mobile Service/Push/Google Cloud Messaging
        /// Use Sender ID for registering GCM in the app
        /// </summary>
        public const string SenderID = "<gcm-sender-id>";

        public const string AppName = "SELDENOR Live";
        #endregion

        #region Mobile Service
        /// <summary>
        /// MobileAppUri, MobileTokenAppUri and MobileStatusAppUri are three separate HTTPS base
        /// addresses on different hosts.
        /// </summary>
        public const string MobileAppUri = "https://mobile-app.example";

        public const string MobileTokenAppUri = "https://token-service.example";

        public const string MobileStatusAppUri = "https://status-service.example";
        #endregion

        #region StartConfig
        /// <summary>
        /// BaseHost matches the host of the first twenty entries of StartConfigURLs.
        /// </summary>
        public const string BaseHost = "https://config-primary.example";

        /// <summary>
        /// Passed as the app id when UpdateViewModel loads the start config.
        /// </summary>
        public const string MainAppID = "tv2live";

        /// <summary>
        /// Forty address templates, twenty on each of two hosts, with the primary host listed
        /// first. Each has two String.Format slots, {0} and {1}, which the caller fills. Unlike the
        /// other members this is a static array field, not a const, so its entries can be changed
        /// at run time.
        /// </summary>
        public static string[] StartConfigURLs = { "https://config-primary.example/{0}/startconfig-{1}.json",
            "https://config-primary.example/{0}/startconfig1-{1}.json",
            "https://config-primary.example/{0}/startconfig2-{1}.json",
            "https://config-primary.example/{0}/startconfig3-{1}.json",
            "https://config-primary.example/{0}/startconfig4-{1}.json",
            "https://config-primary.example/{0}/startconfig5-{1}.json",
            "https://config-primary.example/{0}/startconfig6-{1}.json",
            "https://config-primary.example/{0}/startconfig7-{1}.json",
            "https://config-primary.example/{0}/startconfig8-{1}.json",
            "https://config-primary.example/{0}/startconfig9-{1}.json",
            "https://config-primary.example/{0}/startconfig10-{1}.json",
            "https://config-primary.example/{0}/startconfig11-{1}.json",
            "https://config-primary.example/{0}/startconfig12-{1}.json",
            "https://config-primary.example/{0}/startconfig13-{1}.json",
            "https://config-primary.example/{0}/startconfig14-{1}.json",
            "https://config-primary.example/{0}/startconfig15-{1}.json",
            "https://config-primary.example/{0}/startconfig16-{1}.json",
            "https://config-primary.example/{0}/startconfig17-{1}.json",
            "https://config-primary.example/{0}/startconfig18-{1}.json",
            "https://config-primary.example/{0}/startconfig19-{1}.json",
            "https://config-secondary.example/{0}/startconfig-{1}.json",
            "https://config-secondary.example/{0}/startconfig1-{1}.json",
            "https://config-secondary.example/{0}/startconfig2-{1}.json",
            "https://config-secondary.example/{0}/startconfig3-{1}.json",
            "https://config-secondary.example/{0}/startconfig4-{1}.json",
            "https://config-secondary.example/{0}/startconfig5-{1}.json",
            "https://config-secondary.example/{0}/startconfig6-{1}.json",
            "https://config-secondary.example/{0}/startconfig7-{1}.json",
            "https://config-secondary.example/{0}/startconfig8-{1}.json",
            "https://config-secondary.example/{0}/startconfig9-{1}.json",
            "https://config-secondary.example/{0}/startconfig10-{1}.json",
            "https://config-secondary.example/{0}/startconfig11-{1}.json",
            "https://config-secondary.example/{0}/startconfig12-{1}.json",
            "https://config-secondary.example/{0}/startconfig13-{1}.json",
            "https://config-secondary.example/{0}/startconfig14-{1}.json",
            "https://config-secondary.example/{0}/startconfig15-{1}.json",
            "https://config-secondary.example/{0}/startconfig16-{1}.json",
            "https://config-secondary.example/{0}/startconfig17-{1}.json",
            "https://config-secondary.example/{0}/startconfig18-{1}.json",
            "https://config-secondary.example/{0}/startconfig19-{1}.json"
            };
        #endregion

        #region Tokenization
        /// <summary>
        /// Auth Token will be fail after this hour limit.
        /// </summary>
        public const double AuthTokenExpiryLimit = 24.0;
        #endregion

        #region AppStore Rating
        /// <summary>
        /// Store review links, one for each platform; UpdateViewModel reuses the Android one as its
        /// update link.
        /// </summary>
        public const string iOSStoreRatingUrl = @"itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=<app-store-id>";
        public const string AndroidStoreRatingUrl = @"https://play.google.com/store/apps/details?id=<android-package-name>";
        public const string WinPhoneStoreRatingUrl = @"ms-windows-store:reviewapp?appid=<windows-store-app-id>";
        #endregion

        #region Images

        public const uint DesignVersion = 1;
        #endregion

        #region Cache
        /// <summary>
        /// 60 * 60 * 24 = 86,400 seconds a day, times 15 gives 1,296,000.
        /// </summary>
        public const int DefaultFileCacheExpirySeconds = (60 * 60 * 24 * 15); // 15 day in seconds
        public const string FileCacheStorageFolder = "FileCache";
        #endregion

        #region Analytics

        public const string TrackingID = "<analytics-tracking-id>";

        public const int DispatchPeriod = 15;

        public const string HockeyAppAndroidId = "<hockeyapp-android-id>";
        public const string HockeyAppiOSId = "<hockeyapp-ios-id>";

        public const string GemiusServerHost = "gahu.hit.gemius.pl";
        public const string GemiusId = "<gemius-id>";
        #endregion

        #region Social Media

        /// <summary>
        /// FacebookAppName has the same text as AppName above.
        /// </summary>
        public const string FacebookAppId = "<facebook-app-id>";
        public const string FacebookAppName = "SELDENOR Live";

        /// <summary>
        /// The Google client id ends with the apps.googleusercontent.com suffix used by OAuth
        /// client ids.
        /// </summary>
        public const string GoogleAuthClientID = "<google-auth-client-id>.apps.googleusercontent.com";

        #endregion

        #region SQLite
        public const string StandaloneQuizGameDatabaseFolderName = "Quiz";
        public const string StandaloneQuizGameDatabaseFileName = "GSDB";
        #endregion

        #region CryptoService

        /// <summary>
        /// The key size set below is 256, which divides by 8 into 32 whole bytes and so meets the
        /// rule stated beside it.
        /// </summary>
        public const string CryptoServiceKey = "<crypto-service-key>";
        public const string CryptoServiceIV = "<crypto-service-iv>";
        //it must be devidable with 8!
        public const int CryptoServiceKeySize = 256;

        #endregion
    }
}
