// Stand-ins of the Android SDKs the head calls: Facebook, Google Play services sign-in, Firebase
// (Analytics, Iid, Messaging), App Center, Apple sign-in, ImageCircle, Syncfusion chart, CurrentActivity,
// Gemius, AndroidX NotificationCompat. Sign-in hands back tokens made on this device (device id + time +
// random); share and analytics print what they were given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Emulator;
using Android.OS;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static string ApplicationId { get; set; }
        public static string ApplicationName { get; set; }
    }

    public class AccessToken : Java.Lang.Object
    {
        public AccessToken(string token, string userId) { Token = token; UserId = userId; }
        public static AccessToken CurrentAccessToken { get; set; }
        public string Token { get; }
        public string UserId { get; }
    }

    public class FacebookException : Java.Lang.RuntimeException { public FacebookException(string m) : base(m) { } }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager { bool OnActivityResult(int requestCode, int resultCode, Intent data); }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
        private sealed class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        public LoginResult(AccessToken accessToken, ICollection<string> grantedPermissions) { AccessToken = accessToken; RecentlyGrantedPermissions = grantedPermissions; }
        public AccessToken AccessToken { get; }
        public ICollection<string> RecentlyGrantedPermissions { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        public static LoginManager Instance { get; } = new LoginManager();
        public void LogOut() { AccessToken.CurrentAccessToken = null; AndroidDevice.Print("[facebook] logged out"); }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    // Clicking logs in at once with the device's account: a token made on this device.
    public class LoginButton : Android.Widget.Button
    {
        private IFacebookCallback _callback;
        private string[] _permissions = new string[0];
        public LoginButton(Context context) : base(context) { Click += (s, e) => LogIn(); }
        public void SetReadPermissions(params string[] permissions) => _permissions = permissions ?? new string[0];
        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) => _callback = callback;

        private void LogIn()
        {
            var token = new AccessToken(DeviceIdentity.MakeToken("facebook"), DeviceIdentity.UserId("facebook"));
            AndroidDevice.Print($"[facebook] login {FacebookSdk.ApplicationId} permissions {string.Join(",", _permissions)}");
            AndroidDevice.Require().Post(() =>
            {
                AccessToken.CurrentAccessToken = token;
                _callback?.OnSuccess(new LoginResult(token, _permissions));
            });
        }
    }
}

namespace Xamarin.Facebook.Share.Model
{
    public abstract class ShareContent : Java.Lang.Object
    {
        public ShareHashtag ShareHashtag { get; internal set; }
    }

    public class ShareHashtag : Java.Lang.Object
    {
        public string Hashtag { get; private set; }
        public class Builder : Java.Lang.Object
        {
            private string _tag;
            public Builder SetHashtag(string hashtag) { _tag = hashtag; return this; }
            public ShareHashtag Build() => new ShareHashtag { Hashtag = _tag };
        }
    }

    public class SharePhoto : Java.Lang.Object
    {
        public Android.Graphics.Bitmap Bitmap { get; private set; }
        public class Builder : Java.Lang.Object
        {
            private Android.Graphics.Bitmap _bitmap;
            public Builder SetBitmap(Android.Graphics.Bitmap bitmap) { _bitmap = bitmap; return this; }
            public SharePhoto Build() => new SharePhoto { Bitmap = _bitmap };
        }
    }

    public class SharePhotoContent : ShareContent
    {
        public IList<SharePhoto> Photos { get; private set; }
        public class Builder : Java.Lang.Object
        {
            private readonly List<SharePhoto> _photos = new List<SharePhoto>();
            private ShareHashtag _tag;
            public Builder AddPhoto(SharePhoto photo) { _photos.Add(photo); return this; }
            public Builder SetShareHashtag(ShareHashtag tag) { _tag = tag; return this; }
            public SharePhotoContent Build() => new SharePhotoContent { Photos = _photos.ToList(), ShareHashtag = _tag };
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    public class ShareDialog : Java.Lang.Object
    {
        public enum Mode { Automatic, Native, Web, Feed }
        public ShareDialog(Activity activity) { }
        public bool CanShow(Xamarin.Facebook.Share.Model.ShareContent content, Mode mode) => content != null;
        public void Show(Xamarin.Facebook.Share.Model.ShareContent content, Mode mode)
        {
            int bytes = (content as Xamarin.Facebook.Share.Model.SharePhotoContent)?.Photos.Sum(p => p.Bitmap?.ByteCount ?? 0) ?? 0;
            AndroidDevice.Print($"[share] {bytes} bytes {content.ShareHashtag?.Hashtag}".TrimEnd());
        }
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
        public Api(string name) { Name = name; }
        public string Name { get; }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        internal readonly Dictionary<Api, Java.Lang.Object> Apis = new Dictionary<Api, Java.Lang.Object>();
        public bool IsConnected { get; private set; }
        public void Connect() => IsConnected = true;
        public void Disconnect() => IsConnected = false;

        public class Builder : Java.Lang.Object
        {
            private readonly GoogleApiClient _client = new GoogleApiClient();
            public Builder(Context context) { }
            public Builder AddApi(Api api, Java.Lang.Object options) { _client.Apis[api] = options; return this; }
            public Builder AddApi(Api api) { _client.Apis[api] = null; return this; }
            public GoogleApiClient Build() => _client;
        }
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    public class GoogleSignInOptions : Java.Lang.Object
    {
        public static GoogleSignInOptions DefaultSignIn { get; } = new GoogleSignInOptions();
        public string ServerClientId { get; private set; }
        public bool RequestsEmail { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly GoogleSignInOptions _o = new GoogleSignInOptions();
            public Builder(GoogleSignInOptions options) { _o.ServerClientId = options?.ServerClientId; _o.RequestsEmail = options?.RequestsEmail ?? false; }
            public Builder RequestIdToken(string serverClientId) { _o.ServerClientId = serverClientId; return this; }
            public Builder RequestEmail() { _o.RequestsEmail = true; return this; }
            public GoogleSignInOptions Build() => _o;
        }
    }

    public class GoogleSignInAccount : Java.Lang.Object
    {
        internal GoogleSignInAccount(string id, string idToken, string email) { Id = id; IdToken = idToken; Email = email; }
        public string Id { get; }
        public string IdToken { get; }
        public string Email { get; }
        public string DisplayName => "Device user";
    }

    public class GoogleSignInResult : Java.Lang.Object
    {
        internal GoogleSignInResult(GoogleSignInAccount account) { SignInAccount = account; }
        public bool IsSuccess => SignInAccount != null;
        public GoogleSignInAccount SignInAccount { get; }
    }

    public interface IGoogleSignInApi
    {
        Intent GetSignInIntent(Android.Gms.Common.Apis.GoogleApiClient client);
        GoogleSignInResult GetSignInResultFromIntent(Intent data);
    }
}

namespace Android.Gms.Auth.Api
{
    using Android.Gms.Auth.Api.SignIn;
    using Android.Gms.Common.Apis;

    public static class Auth
    {
        public static readonly Api GOOGLE_SIGN_IN_API = new Api("Auth.GOOGLE_SIGN_IN_API");
        public static IGoogleSignInApi GoogleSignInApi { get; } = new SignInApi();

        // The account picker: signs in the device's account at once; the ID token is a JWT made on
        // this device (alg "none"; sub from the device id, aud the requested server client id).
        private sealed class SignInApi : IGoogleSignInApi
        {
            public Intent GetSignInIntent(GoogleApiClient client)
            {
                var options = client.Apis.TryGetValue(GOOGLE_SIGN_IN_API, out var o) ? o as GoogleSignInOptions : null;
                return new Intent("com.google.android.gms.auth.GOOGLE_SIGN_IN")
                {
                    StandInResult = () =>
                    {
                        var sub = DeviceIdentity.UserId("google");
                        var email = options?.RequestsEmail == true ? $"{sub}@device.invalid" : null;
                        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        string B(string json) => Android.Util.Base64.EncodeToString(Encoding.UTF8.GetBytes(json), Android.Util.Base64Flags.UrlSafe | Android.Util.Base64Flags.NoWrap | Android.Util.Base64Flags.NoPadding);
                        var payload = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object> { ["iss"] = "https://accounts.google.com", ["sub"] = sub, ["aud"] = options?.ServerClientId, ["email"] = email, ["iat"] = now, ["exp"] = now + 3600, ["nonce"] = Guid.NewGuid().ToString("N") });
                        var token = B("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B(payload) + ".";
                        AndroidDevice.Print($"[google] signed in {sub}");
                        return new Intent().PutExtra("id_token", token).PutExtra("sub", sub).PutExtra("email", email);
                    }
                };
            }

            public GoogleSignInResult GetSignInResultFromIntent(Intent data)
            {
                var token = data?.GetStringExtra("id_token");
                return new GoogleSignInResult(token == null ? null : new GoogleSignInAccount(data.GetStringExtra("sub"), token, data.GetStringExtra("email")));
            }
        }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        private static FirebaseAnalytics _instance;
        public static FirebaseAnalytics GetInstance(Context context) => _instance ??= new FirebaseAnalytics();
        public void SetUserId(string id) => AndroidDevice.Print($"[firebase] user id {id}");
        public void SetUserProperty(string name, string value) => AndroidDevice.Print($"[firebase] user property {name}={value}");
        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride) => AndroidDevice.Print($"[firebase] screen {screenName}");
        public void LogEvent(string name, Bundle parameters) => AndroidDevice.Print($"[firebase] event {name} {parameters}");
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        // The registration token of this app install (made on this device, kept with its data).
        public string Token => DeviceIdentity.PushToken;
    }

    public class FirebaseInstanceIdService : Service
    {
        public FirebaseInstanceIdService() { }
        [Obsolete] public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data, string from = null) { Data = data; From = from; MessageId = Guid.NewGuid().ToString("N"); }
        public IDictionary<string, string> Data { get; }
        public string From { get; }
        public string MessageId { get; }
    }

    public class FirebaseMessagingService : Service
    {
        public FirebaseMessagingService() { }
        protected FirebaseMessagingService(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }
        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            AndroidDevice.Print($"[appcenter] start {string.Join(", ", services.Select(s => s.Name))}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AndroidDevice.Print($"[appcenter] event {name} {{{string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(kv => kv.Key + "=" + kv.Value))}}}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) => AndroidDevice.Print($"[appcenter] error {exception.GetType().Name}: {exception.Message}");
    }
}

namespace Xamarin.AppleSignIn
{
    public class AppleAccount
    {
        public string Token { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string UserId { get; set; }
    }
}

namespace ImageCircle.Forms.Plugin.Droid
{
    public class ImageCircleRenderer
    {
        public static bool Initialized { get; private set; }
        public static void Init() => Initialized = true;
    }
}

namespace Syncfusion.SfChart.XForms.Droid
{
    public class SfChartRenderer { public SfChartRenderer() { } }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Context AppContext { get; }
        void Init(Android.App.Application application);
        void Init(Activity activity, Bundle bundle);
    }

    // As the plugin: knows the activity only once Init was called (the device reports its top activity then).
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Impl();
        private sealed class Impl : ICurrentActivity
        {
            private bool _init;
            private Activity _activity;
            public Activity Activity { get => _init ? _activity ?? AndroidDevice.Current?.TopActivity : _activity; set => _activity = value; }
            public Context AppContext => _init ? Android.App.Application.Context : null;
            public void Init(Android.App.Application application) => _init = true;
            public void Init(Activity activity, Bundle bundle) { _init = true; _activity = activity; }
        }
    }
}

namespace Com.Gemius.Sdk
{
    public static class Config
    {
        public static bool LoggingEnabled { get; set; }
        public static string AppName { get; private set; }
        public static string AppVersion { get; private set; }
        public static void SetAppInfo(string name, string version) { AppName = name; AppVersion = version; }
    }
}

namespace Com.Gemius.Sdk.Audience
{
    public class AudienceConfig : Java.Lang.Object
    {
        public static AudienceConfig Singleton { get; } = new AudienceConfig();
        public string HitCollectorHost { get; set; }
        public string ScriptIdentifier { get; set; }
    }

    public abstract class BaseEvent : Java.Lang.Object
    {
        public enum EventType { FullPageview, PartialPageview, StreamPlay, StreamPause, StreamStop, Action, Data, SonarHit }
        protected BaseEvent(Context context) { }
        public EventType Type { get; private set; } = EventType.FullPageview;
        public IDictionary<string, string> ExtraParameters { get; set; }
        public void SetEventType(EventType type) => Type = type;
        public void SendEvent() =>
            AndroidDevice.Print($"[gemius] {Type} {AudienceConfig.Singleton.HitCollectorHost} {string.Join(" ", (ExtraParameters ?? new Dictionary<string, string>()).Select(kv => kv.Key + "=" + kv.Value))}".TrimEnd());
    }

    public class AudienceEvent : BaseEvent { public AudienceEvent(Context context) : base(context) { } }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new Notification();
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetDefaults(int defaults) { _n.Defaults = defaults; return this; }
            public Builder SetSound(Android.Net.Uri sound) { _n.Sound = sound; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { _n.LargeIcon = icon; return this; }
            public Notification Build() => _n;
        }
    }
}
