/*
 * Turns the Facebook SDK login callback into three optional .NET delegates; each callback invokes
 * its delegate only if one is set, and success casts the Java result to LoginResult.
 */
using System;
using Android.Runtime;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace SELDENOR.Mobile.Vote.Droid.EventHandlers
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets an instance be passed to the Java SDK as a callback.
    /// </summary>
    public class FacebookCallback<T> : Java.Lang.Object, IFacebookCallback
    {
        public Action Cancel { get; set; }
        public Action<FacebookException> Error { get; set; }
        public Action<LoginResult> Success { get; set; }

        public void OnCancel()
        {
            Cancel?.Invoke();
        }

        public void OnError(FacebookException exception)
        {
            Error?.Invoke(exception);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            Success?.Invoke(result.JavaCast<LoginResult>());
        }
    }
}
