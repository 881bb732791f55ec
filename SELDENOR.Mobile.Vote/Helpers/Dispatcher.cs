/*
 * Implements the core dispatcher by queuing actions on the main UI thread without waiting for them
 * to run.
 */
using System;
using SELDENOR.Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Helpers
{
    public class Dispatcher : Core.Interfaces.IDispatcher
    {
        public void BeginInvoke(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
