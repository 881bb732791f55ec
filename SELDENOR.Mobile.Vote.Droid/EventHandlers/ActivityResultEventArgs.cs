/*
 * Bundles the request code, result and intent of an activity result so they can travel as event
 * data; the values are set only in the constructor.
 */
using System;
using Android.App;
using Android.Content;

namespace SELDENOR.Mobile.Vote.Droid.EventHandlers
{
    public class ActivityResultEventArgs : EventArgs
    {
        public int RequestCode { get; private set; }
        public Result Result { get; private set; }
        public Intent Data { get; private set; }

        public ActivityResultEventArgs(int requestCode, Result result, Intent data)
        {
            RequestCode = requestCode;
            Result = result;
            Data = data;
        }
    }
}
