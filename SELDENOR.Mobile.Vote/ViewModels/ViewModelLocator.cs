using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using MvvmLight.XamarinForms;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Hub;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Services;
using SELDENOR.Mobile.Core.ViewModels;
using SELDENOR.Mobile.Vote.Platform;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.ViewModels
{
	/// <summary>
	/// This class contains static references to all the view models in the
	/// application and provides an entry point for the bindings.
	/// </summary>
	public class ViewModelLocator
	{
		static ViewModelLocator()
		{
			// The core view models resolve their services through ServiceLocator.Current.
			ServiceLocator.SetLocatorProvider(() => SimpleIocServiceLocator.Instance);

			// Platform services are registered as factories so DependencyService is only asked for
			// the implementation when the instance is first resolved, not when this static
			// constructor runs. SimpleIoc keeps the first instance it builds, so each service is
			// looked up once.
			SimpleIoc.Default.Register<ISystemInfo>(() =>
			{
				return DependencyService.Get<ISystemInfo>();
			});

			SimpleIoc.Default.Register<IPushNotificationService>(() =>
			{
				return DependencyService.Get<IPushNotificationService>();
			});

			SimpleIoc.Default.Register<IMobileService>(() =>			
			{
				return DependencyService.Get<IMobileService>();
			});

			SimpleIoc.Default.Register<IMobileAnalytics>(() =>
			{
				return DependencyService.Get<IMobileAnalytics>();
			});

			SimpleIoc.Default.Register<IAudioService>(() =>
			{
				return DependencyService.Get<IAudioService>();
			});			

			SimpleIoc.Default.Register<ISignalRClient>(() =>
			{
				return DependencyService.Get<ISignalRClient>();
			});

			SimpleIoc.Default.Register<IFacebookAuthService>(() =>
			{
				return DependencyService.Get<IFacebookAuthService>();
			});

			SimpleIoc.Default.Register<IFacebookShareService>(() =>
			{
				return DependencyService.Get<IFacebookShareService>();
			});

			SimpleIoc.Default.Register<IGoogleAuthService>(() =>
			{
				return DependencyService.Get<IGoogleAuthService>();
			});

			// This one is registered under a base class rather than an interface, so a platform
			// project must export a subclass of ConnectionStringUtilityBase to DependencyService
			// for this lookup to find it.
			SimpleIoc.Default.Register<ConnectionStringUtilityBase>(() =>
			{
				return DependencyService.Get<ConnectionStringUtilityBase>();
			});

			SimpleIoc.Default.Register<ICryptoService>(() =>
			{
				return DependencyService.Get<ICryptoService>();
			});

			SimpleIoc.Default.Register<IMobileAnalyticsProvider>(() =>
			{
				return DependencyService.Get<IMobileAnalyticsProvider>();
			});

			SimpleIoc.Default.Register<INativeNavigationService>(() =>
			{
				return DependencyService.Get<INativeNavigationService>();
			});

			// These shared implementations are built by SimpleIoc from their constructors. Every
			// constructor parameter must therefore be registered above or in this block, or
			// resolving the type fails.
			SimpleIoc.Default.Register<IConnectivityService, ConnectivityService>();
			SimpleIoc.Default.Register<IUriService, UriService>();
			SimpleIoc.Default.Register<IDialogService, DialogService>();
			SimpleIoc.Default.Register<INavigationInitializer, NavigationInitializer>();
			SimpleIoc.Default.Register<GalaSoft.MvvmLight.Views.INavigationService, NavigationService>();
			SimpleIoc.Default.Register<IFileCache, FileCache>();
			SimpleIoc.Default.Register<IDataService, DataService>();
			// Settings are handed out through their existing Instance, so the container and any
			// direct user of Helpers.Settings.Instance share the same object.
			SimpleIoc.Default.Register<IApplicationSettings>(() => { return Helpers.Settings.Instance; });
			SimpleIoc.Default.Register<Core.Interfaces.IDispatcher, Helpers.Dispatcher>();
			SimpleIoc.Default.Register<IGemiusService, GemiusService>();
			SimpleIoc.Default.Register<IRatingService, RatingService>();
			SimpleIoc.Default.Register<IVibrateService, VibrateService>();

			// View models are registered by concrete type and resolved as singletons. Each
			// property below therefore returns the same instance on every binding, and any state
			// it holds lives for the whole app session.
			SimpleIoc.Default.Register<MainViewModel>();
			SimpleIoc.Default.Register<AboutViewModel>();
			SimpleIoc.Default.Register<UpdateViewModel>();
			SimpleIoc.Default.Register<InterstitialViewModel>();
			SimpleIoc.Default.Register<LoginViewModel>();
			SimpleIoc.Default.Register<SettingsViewModel>();
			SimpleIoc.Default.Register<PushSettingsViewModel>();
		}

		/// <summary>
		/// Gets the Main view model.
		/// </summary>
		/// <value>
		/// The Main view model.
		/// </value>
		public MainViewModel MainViewModel
		{
			// Each property resolves through the container on every get, so bindings in XAML can
			// use the locator before any view model has been built.
			get	{ return SimpleIoc.Default.GetInstance<MainViewModel>(); }
		}

		/// <summary>
		/// Gets the About view model.
		/// </summary>
		/// <value>
		/// The About view model.
		/// </value>
		public AboutViewModel AboutViewModel
		{
			get { return SimpleIoc.Default.GetInstance<AboutViewModel>(); }
		}

		/// <summary>
		/// Gets the Update view model.
		/// </summary>
		/// <value>
		/// The Update view model.
		/// </value>
		public UpdateViewModel UpdateViewModel
		{
			get { return SimpleIoc.Default.GetInstance<UpdateViewModel>(); }
		}

		/// <summary>
		/// Gets the Interstitial view model.
		/// </summary>
		/// <value>
		/// The Interstitial view model.
		/// </value>
		public InterstitialViewModel InterstitialViewModel
		{
			get { return SimpleIoc.Default.GetInstance<InterstitialViewModel>(); }
		}

		/// <summary>
		/// Gets the Login view model.
		/// </summary>
		/// <value>
		/// The Login view model.
		/// </value>
		public LoginViewModel LoginViewModel
		{
			get { return SimpleIoc.Default.GetInstance<LoginViewModel>(); }
		}

		/// <summary>
		/// Gets the Settings view model.
		/// </summary>
		/// <value>
		/// The Settings view model.
		/// </value>
		public SettingsViewModel SettingsViewModel
		{
			get { return SimpleIoc.Default.GetInstance<SettingsViewModel>(); }
		}

		/// <summary>
		/// Gets the PushSettings view model.
		/// </summary>
		/// <value>
		/// The PushSettings view model.
		/// </value>
		public PushSettingsViewModel PushSettingsViewModel
		{
			get { return SimpleIoc.Default.GetInstance<PushSettingsViewModel>(); }
		}

		/// <summary>
		/// Gets the FileCache.
		/// </summary>
		/// <value>
		/// The FileCache;
		/// </value>
		public IFileCache FileCache
		{
			get { return SimpleIoc.Default.GetInstance<IFileCache>(); }
		}

		/// <summary>
		/// Gets the DataService.
		/// </summary>
		/// <value>
		/// The DataService;
		/// </value>
		public IDataService DataService
		{
			get { return SimpleIoc.Default.GetInstance<IDataService>(); }
		}

		/// <summary>
		/// Gets the Navigation Service.
		/// </summary>
		/// <value>
		/// The NavigationService.
		/// </value>
		public GalaSoft.MvvmLight.Views.INavigationService NavigationService
		{
			get	{ return SimpleIoc.Default.GetInstance<GalaSoft.MvvmLight.Views.INavigationService>(); }
		}

		/// <summary>
		/// Gets the MobileAnalyticsService.
		/// </summary>
		/// <value>
		/// The MobileAnalyticsService.
		/// </value>
		public IMobileAnalytics MobileAnalytics
		{
			get { return SimpleIoc.Default.GetInstance<IMobileAnalytics>(); }
		}

		/// <summary>
		/// Gets the Settings
		/// </summary>
		/// <value>
		/// The Settings.
		/// </value>
		public IApplicationSettings Settings
		{
			get { return SimpleIoc.Default.GetInstance<IApplicationSettings>(); }
		}

		/// <summary>
		/// Gets the Dispatcher
		/// </summary>
		/// <value>
		/// The Dispatcher.
		/// </value>
		public Core.Interfaces.IDispatcher Dispatcher
		{
			get { return SimpleIoc.Default.GetInstance<Core.Interfaces.IDispatcher>(); }
		}

		/// <summary>
		/// Gets the System Info
		/// </summary>
		/// <value>
		/// The System Info.
		/// </value>
		public ISystemInfo SystemInfo
		{
			get { return SimpleIoc.Default.GetInstance<ISystemInfo>(); }
		}
		public IGemiusService GemiusService
		{
			get { return SimpleIoc.Default.GetInstance<IGemiusService>(); }
		}

		/// <summary>
		/// Gets the VibrateService
		/// </summary>
		/// <value>
		/// The VibrateService.
		/// </value>
		public IVibrateService VibrateService
		{
			get { return SimpleIoc.Default.GetInstance<IVibrateService>(); }
		}
		///<summary>
		///Gets the IMobileAnalyticsProvider
		///</summary>
		///<value>
		///The IMobileAnalyticsProvider
		///</value>
		public IMobileAnalyticsProvider MobileAnalyticsProvider
		{
			get { return SimpleIoc.Default.GetInstance<IMobileAnalyticsProvider>(); }
		}
	}
}
