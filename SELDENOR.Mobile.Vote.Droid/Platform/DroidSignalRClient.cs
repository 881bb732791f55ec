/*
 * Wraps a SignalR persistent connection for Android and re-raises incoming text as MessageReceived
 * events. Create must be called before StartAsync or Stop, because both use the connection it
 * builds. Incoming signals pass through a filter: a server hello is dropped, a repeat of the last
 * forwarded signal is dropped, and a signal that arrives within a second of the previous one is
 * delayed. When the connection drops while reconnecting is enabled, the caller's fallback action
 * runs and a restart is tried after two seconds. Stop turns that loop off.
 */
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.EventHandlers;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.Platform;
using Xamarin.Forms;

[assembly: Dependency(typeof(DroidSignalRClient))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidSignalRClient : ISignalRClient
    {
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        private Connection _connection;
        private bool _shouldReconnect;
        private System.Action _actionFallback;
        /// <summary>
        /// Holds the last forwarded signal and when it was forwarded. It is used both to drop
        /// repeats and to space signals apart.
        /// </summary>
        private Tuple<DateTime, string> _signalRMessage;

        public bool IsConnected
        {
            get { return _connection != null && _connection.State == ConnectionState.Connected; }
        }

        public void Create(string signalRHost, System.Action actionFallback)
        {
            // A second Create call while connected is ignored, so the existing connection and
            // fallback stay in place.
            if (_connection != null && _connection.State == ConnectionState.Connected)
            {
                return;
            }

            _actionFallback = actionFallback;
            _shouldReconnect = true;
            _connection = new Connection(signalRHost);
            _connection.StateChanged += connection_StateChanged;
            _connection.Received += connection_Received;
        }

        private async void connection_Received(string signal)
        {
            if (signal == "___serverhello___")
            {
                return;
            }

            // Only a signal that differs from the last forwarded one is raised, however much time
            // has passed. On the first signal the null-conditional gives null, which never equals
            // a non-null signal.
            if (_signalRMessage?.Item2 != signal)
            {
                // Adding delay to get the time to processing the last notification
                // and loading next screen
                if (_signalRMessage != null)
                {
                    // Example: if the last signal was forwarded at t=0.5s and this one arrives at
                    // t=1.2s, then 1.5 >= 1.2, so it waits a full 1000 ms rather than only the
                    // remaining 0.3 s.
                    if (_signalRMessage.Item1.AddSeconds(1) >= DateTime.Now)
                    {
                        await Task.Delay(1000);
                    }
                }

                // The timestamp is taken after any delay, so the next one-second window starts
                // when this signal is actually raised.
                _signalRMessage = new Tuple<DateTime, string>(DateTime.Now, signal);
                MessageReceived?.Invoke(this, new MessageReceivedEventArgs(signal));
            }
        }

        /// <summary>
        /// Any Disconnected transition starts a retry unless Stop has cleared _shouldReconnect. The
        /// handler is async void, so callers don't wait for the retry.
        /// </summary>
        private async void connection_StateChanged(StateChange stateChange)
        {
            if (stateChange.NewState == ConnectionState.Disconnected && _shouldReconnect)
            {
                if (!IsConnected)
                {
                    _actionFallback.Invoke();
                }

                await Task.Delay(2000);
                await StartAsync();
            }
        }

        /// <summary>
        /// Start failures are swallowed, so callers must check IsConnected to learn the outcome.
        /// </summary>
        public async Task StartAsync()
        {
            try
            {
                await _connection.Start();
            }
            catch (Exception)
            {
            }
        }

        public void Stop()
        {
            // The flag is cleared before stopping, so the Disconnected state change that Stop
            // causes doesn't schedule a reconnect or run the fallback.
            _shouldReconnect = false;
            _connection.Stop();
        }
    }
}
