/*
 * Carries one received SecondContent, fixed at construction, to handlers of
 * IDataService.ContentReceived.
 */
using System;
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Core.EventHandlers
{
    public class ContentReceivedEventArgs : EventArgs
    {
        public ContentReceivedEventArgs(SecondContent content)
        {
            Content = content;
        }

        public SecondContent Content { get; }
    }
}
