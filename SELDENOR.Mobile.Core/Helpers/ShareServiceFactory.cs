/*
 * Maps a provider name to a share service: only a name that parses to the Facebook authentication
 * provider yields the registered Facebook share service, and every other name returns null.
 */
using System;
using CommonServiceLocator;
using Microsoft.WindowsAzure.MobileServices;
using SELDENOR.Mobile.Core.Interfaces;

namespace SELDENOR.Mobile.Core.Helpers
{
    public class ShareServiceFactory
    {
        public static IShareService Create(string provider)
        {
            MobileServiceAuthenticationProvider p;
            if (Enum.TryParse(provider, out p) && p == MobileServiceAuthenticationProvider.Facebook)
            {
                return ServiceLocator.Current.GetInstance<IFacebookShareService>();
            }
            return null;
        }
    }
}
