/*
 * Starts the Xamarin.Forms app: the constructor builds the UI, creates a static ViewModelLocator
 * and shows an interstitial page. CreateNavigationPage later replaces it with a NavigationPage and
 * registers the page keys with the locator's navigation service. OnStart initializes the locator's
 * file cache.
 */
using MvvmLight.XamarinForms;
using SELDENOR.Mobile.Vote.ViewModels;
using SELDENOR.Mobile.Vote.Views;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
	public partial class App : Application
	{
		public App()
		{
			InitializeAppStart();
		}

		/// <summary>
		/// Static, so CreateNavigationPage can use it; it stays null until the constructor runs.
		/// </summary>
		public static ViewModelLocator Locator { get; private set; }
		public string PushNotificationText { get; set; }

		void InitializeAppStart()
		{
			InitializeComponent();
			InitializeResources();

			// Instantiate ViewModelLocator
			Locator = new ViewModelLocator();

			// This page is shown until CreateNavigationPage sets a NavigationPage as the main
			// page.
			MainPage = new InterstitialPage();
		}

		public static void CreateNavigationPage(Page root = null)
		{
			// With no root, the NavigationPage starts with no page pushed.
			var np = root == null ? new NavigationPage() : new NavigationPage(root);
			// The cast throws if the locator supplies a different implementation.
			NavigationService navService = (NavigationService)Locator.NavigationService;

			navService.Initialize(Current);
			// Each key is the page's type name.
			navService.Configure("AboutPage", typeof(AboutPage));
			navService.Configure("CommentPage", typeof(CommentPage));
			navService.Configure("FirstScreenPage", typeof(FirstScreenPage));
			navService.Configure("GalleryDetailsPage", typeof(GalleryDetailsPage));
			navService.Configure("HierarchicalItemsPage", typeof(HierarchicalItemsPage));
			navService.Configure("InterstitialPage", typeof(InterstitialPage));
			navService.Configure("LoginPage", typeof(LoginPage));
			navService.Configure("PollPage", typeof(PollPage));
			navService.Configure("PushSettingsPage", typeof(PushSettingsPage));
			navService.Configure("RatingPage", typeof(RatingPage));
			navService.Configure("SecondScreenPage", typeof(SecondScreenPage));
			navService.Configure("SettingsPage", typeof(SettingsPage));
			navService.Configure("StandaloneQuizGamePage", typeof(StandaloneQuizGamePage));
			navService.Configure("UpdatePage", typeof(UpdatePage));
			navService.Configure("VideoDetailsPage", typeof(VideoDetailsPage));
			navService.Configure("WebViewPage", typeof(WebViewPage));
			Current.MainPage = np;
		}

		protected override async void OnStart()
		{
			// Because this method is async void, the framework does not wait for it, so pages may
			// appear before the cache is ready.
			await Locator.FileCache.Initialize();
		}

		protected override void OnSleep() { }

		protected override void OnResume() { }
	}
}
