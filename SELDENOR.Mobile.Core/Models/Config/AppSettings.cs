using System;
using System.Collections.Generic;
using System.Linq;
using PCLStorage;
using System.Net.Http;


namespace SELDENOR.Mobile.Core.Models.Config
{
    /// <summary>
    /// Per-app settings loaded from the app's JSON settings files.
    /// </summary>
    public class AppSettings
    {
        public string AppId { get; set; }
        public string AppName { get; set; }

        public GallerySettings GallerySettings { get; set; }

        public SecondScreenSettings SecondScreenSettings { get; set; }

        public VotingSettings VotingSettings { get; set; }

		public AdvertisementSettings AdvertisementSettings { get; set; }

        /// <summary>
        /// This field contains the URL to the HTML format of the ‘Terms and Conditions’ regulating the app on all supported platforms. The user should be able to view this page when pressing the ‘Terms and conditions’ 
        /// </summary>
        public string TermsUrl { get; set; }

        /// <summary>
        /// This field contains the URL to the HTML format of the ‘Impressum’ regulating the app on all supported platforms. The user should be able to view this page when pressing the ‘Impressum’ button.
        /// </summary>
        public string ImpressumUrl { get; set; }

        /// <summary>
        /// This field contains the URL to the on-air logo. The logo is showed on all pages in the app. Recommended resolution 300×50. JPG or PNG format.
        /// </summary>
        public string AppLogoUrl { get; set; }

        /// <summary>
        /// This field contains the name of the first page to be shown when the app is launched. Must be one of the following: LeaderboardTag, CommentTag, QuizGallery, VoteCentral, WebViewTag or HierarchicalTag.
        /// </summary>
        public string LandingPage { get; set; }

        /// <summary>
        /// The content of the field depicts the stock message you can control, enabling you to write what you want within the field when a user opens the app.
        /// </summary>
        public string LandingPageMessage { get; set; }

        /// <summary>
        /// Statistic Field, which describes time in second between updates from Shows server. (number)
        /// </summary>
        public int GAUpdateSec { get; set; }

        /// <summary>
        /// Detailed design information for the app
        /// </summary>
        public List<DesignSettings> Designs { get; set; }

        /// <summary>
        /// This field contains a URL to a JSON file containing the content in the format of the 'AppDictionary.json' file
        /// </summary>
        public string DictionaryUrl { get; set; }

        /// <summary>
        /// This is the last updated form of the dictionary, where the user has a key of type string and a value of the type string
        /// </summary>
        public DateTime DictionaryModifiedAt { get; set; }
        public AppDictionary AppDictionary { get; set; }

        /// <summary>
        /// The content of the field is a string depicting the required minimum version for the app, and refers to the requirements to every supported platform. This means that the app on i.e. any Android and iPhone/iPad platform must comply with the same version numbers for the version. The version number in this context refers to the app version. The field is not concerned with the version of the OS that the user runs on the device and the app-version must therefore comply with the OS release and platform. For an Android device reporting a version as ’2013-10-14T01:02:03Z’ the field ’minimum version’ would need a date time equal to or after e.g. ’2017-11-24T12:00:00’.
        /// </summary>
        public string MinimumVersion { get; set; }
        /// <summary>
        /// This field contains a string depicting the actual version of the app (release) on the platform that the request pertains to. Reported in the URL as the parameter "version=2013-10-14T01:02:03Z".
        /// </summary>
        public string ActualVersion { get; set; }
        
        /// <summary>
        /// Statistic Field which will be merge of Prism script and our stat requests
        /// </summary>
        public string GemiusPrismUrl { get; set; }

        /// <summary>
        /// Number of days after AppRating dialog will show when app is rejected to the rate or planned to the rate again. Sample: 10 means to show the dialog 10 days after launch time.
        /// </summary>
        public int? AppRatingThresholdDays { get; set; }

        /// <summary>
        /// Settings for the standalone game database file: its modification time, its download URL
        /// and the initial credit.
        /// </summary>
        public DateTime? StandaloneGSDBModifiedAt { get; set; }
        public string StandaloneGSDBUrl { get; set; }
        public uint StandaloneGSInitCredit { get; set; }

    }

    /// <summary>
    /// Each value selects one settings file per app. See AppSettingsSource.Link.
    /// </summary>
    public enum ConfigType
    {
        STARTCONFIG, GALLERY, POLL, DESIGN
    }

	/// <summary>
	/// Builds the URL of a settings file. It is either a fixed URL or built from the app ID, the
	/// config type and the QA flag.
	/// </summary>
	public class AppSettingsSource
	{
		#region Static members

		public const string FILENAME_QA = "qa";
		public const string FILENAME_PRODUCTION = "production";

        #endregion

        private readonly string _baseHost;
		private readonly string _url;

		#region Ctr

		public AppSettingsSource()
		{
			_baseHost = "https://settings.example";
		}

		/// <summary>
		/// Copies only AppID and IsQA, so ConfigType resets to STARTCONFIG and the copy never keeps
		/// a fixed URL.
		/// </summary>
		public AppSettingsSource(AppSettingsSource cloneSource) : this()
		{
			AppID = cloneSource.AppID;
			IsQA = cloneSource.IsQA;
		}

		/// <summary>
		/// This constructor leaves the base host unset, but Link then always uses the given URL.
		/// </summary>
		public AppSettingsSource(string url)
		{
			_url = url;
		}

        #endregion

        public string AppID { get; set; }
		public bool IsQA { get; set; }
        public ConfigType ConfigType { get; set; }

        public string Link
        {
			get
			{
				// A non-empty fixed URL takes priority over every other setting.
				if (!string.IsNullOrEmpty(_url))
					return GetTimeStampedUrl(_url);
				
				var configFileName = string.Empty;
				
				switch (ConfigType)
				{
					case ConfigType.STARTCONFIG:
						configFileName = "startconfig";
						break;
					case ConfigType.GALLERY:
						configFileName = "gallery";
						break;
					case ConfigType.POLL:
						configFileName = "poll";
						break;
					case ConfigType.DESIGN:
						configFileName = "design";
						break;
				}

				// For example, app "x" in QA with GALLERY builds {base}/x/gallery-qa.json?t=... .
				return GetTimeStampedUrl($"{_baseHost}/{AppID}/{configFileName}-{(IsQA ? FILENAME_QA : FILENAME_PRODUCTION)}.json");
			}
		}

        /// <summary>
        /// Appends a query value that changes on every call so the fetch is not served from a
        /// cache. It uses local DateTime ticks, not Unix seconds. It assumes the URL has no query
        /// string yet.
        /// </summary>
        public static string GetTimeStampedUrl(string url)
        {
            long ticks = DateTime.Now.Ticks;
            return $"{url}?t={ticks}";
        }
    }
}
