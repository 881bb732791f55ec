/*
 * Carries one text message, fixed at construction, to handlers of ISignalRClient.MessageReceived.
 */
using System;

namespace SELDENOR.Mobile.Core.EventHandlers
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
