/*
 * Carries the MobileServiceUser, fixed at construction, to handlers of
 * IMobileService.MobileServiceUserInitialized events.
 */
using System;
using Microsoft.WindowsAzure.MobileServices;

namespace SELDENOR.Mobile.Core.EventHandlers
{
    public class MobileServiceUserInitializedEventArgs : EventArgs
    {
        public MobileServiceUserInitializedEventArgs(MobileServiceUser user)
        {
            User = user;
        }

        public MobileServiceUser User { get; }
    }
}
