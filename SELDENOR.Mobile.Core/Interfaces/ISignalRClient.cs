/*
 * Declares a live message client. It is set up with Create, taking a host and a fallback action,
 * then started and stopped, and it raises MessageReceived for each text message.
 */
using System;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.EventHandlers;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface ISignalRClient
    {
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
        bool IsConnected { get; }
        void Create(string host, Action fallback);
        Task StartAsync();
        void Stop();
    }
}
