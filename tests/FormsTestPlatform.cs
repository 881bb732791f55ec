// Test-only stand-in for the Xamarin.Forms platform: what Forms needs to build the App and its
// pages without a device (runtime platform Android, phone idiom, UI work run inline, no timers),
// and a signed-out Mobile Apps service in place of the Android head's one (DataService needs it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SELDENOR.Mobile.Tests
{
    /// <summary>
    /// Sets up just enough of the Forms platform in-process for view models and pages to be built
    /// in tests.
    /// </summary>
    public static class FormsTestPlatform
    {
        /// <summary>
        /// Init does its registrations once per process; later calls return at once, so every test
        /// may call it.
        /// </summary>
        static bool _initialized;

        public static void Init()
        {
            if (_initialized) return;
            _initialized = true;
            // Device.PlatformServices must be set before Forms elements are built. Services
            // reports Android as the platform and runs main-thread work inline.
            Device.PlatformServices = new Services();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Resources>();
            // CurrentUser of this service is always null, and its login and API calls throw
            // NotSupportedException.
            DependencyService.Register<IMobileService, SignedOut>();
        }

        class SignedOut : IMobileService
        {
            public event EventHandler<MobileServiceUserInitializedEventArgs> MobileServiceUserInitialized;
            public MobileServiceUser CurrentUser => null;
            public MobileServiceAuthHandler AuthHandler { get; } = new MobileServiceAuthHandler();
            public Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider) => throw new NotSupportedException();
            public void Logout() { }
            public Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters) => throw new NotSupportedException();
            public Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters) => throw new NotSupportedException();
        }

        /// <summary>
        /// Gives Forms an empty system resource dictionary.
        /// </summary>
        class Resources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // UriImageSource opens its cache store when first used; nothing is ever cached here.
        class NoStore : IIsolatedStorageFile
        {
            /// <summary>
            /// In this store, directories always exist and files never do, so nothing is read back.
            /// Writes go to a MemoryStream that is thrown away.
            /// </summary>
            public Task CreateDirectoryAsync(string path) => Task.CompletedTask;
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(true);
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(false);
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(DateTimeOffset.MinValue);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new MemoryStream());
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new MemoryStream());
        }

        /// <summary>
        /// Both timer hooks are empty, so the ticker never fires and animations do not advance.
        /// </summary>
        class NoTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        class Services : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            /// <summary>
            /// Runs the action synchronously on the calling thread, which matches IsInvokeRequired
            /// being false.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => new NoTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            /// <summary>
            /// Both hash methods return the input unchanged.
            /// </summary>
            public string GetHash(string input) => input;
            public string GetMD5Hash(string input) => input;
            /// <summary>
            /// Every named font size is 14.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// Any stream request returns an empty stream, so no image data is ever loaded.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
            public IIsolatedStorageFile GetUserStoreForApplication() => new NoStore();
            public void OpenUriAction(Uri uri) { }
            /// <summary>
            /// The callback is dropped, so Device.StartTimer never fires.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) { }
            public void QuitApplication() { }
            /// <summary>
            /// Every native view measures 100 by 20, whatever the constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        }
    }
}
