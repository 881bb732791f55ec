using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.EventHandlers;

namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    /// <summary>
    /// Wraps a SignalR connection that keeps reconnecting every two seconds after a drop until Stop
    /// is called.
    /// </summary>
    public class DroidSignalRClient : ISignalRClient
    {
        private Connection _connection;
        private bool _shouldReconnect;
        private Action _actionFallback;

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public bool IsConnected
        {
            get { return _connection != null && _connection.State == ConnectionState.Connected; }
        }

        public void Create(string signalRHost, Action actionFallback)
        {
            // Calling Create while connected keeps the current connection and ignores the new host
            // and fallback.
            if (_connection != null && _connection.State == ConnectionState.Connected)
                return;

            _actionFallback = actionFallback;
            _shouldReconnect = true;
            _connection = new Connection(signalRHost);
            _connection.StateChanged += connection_StateChanged;
            _connection.Received += connection_Received;
        }

        //Message delay
        private Tuple<DateTime, string> _signalRMessage;
        private async void connection_Received(string signal)
        {
            // Server hello messages are internal and never reach subscribers.
            if (signal == "___serverhello___")
                return;

            if (_signalRMessage?.Item2 != signal) //Ignore a repeated signal
            {
                // Example: a new signal 0.4 s after the previous one waits a full second before it
                // is raised.
                if (_signalRMessage != null && _signalRMessage.Item1.AddSeconds(1) >= DateTime.Now) //Delay if the previous signal arrived less than a second ago
                {
                    await Task.Delay(1000);
                }
                _signalRMessage = new Tuple<DateTime, string>(DateTime.Now, signal);
                MessageReceived?.Invoke(this, new MessageReceivedEventArgs(signal));
            }
        }

        private async void connection_StateChanged(StateChange stateChange)
        {
            if (stateChange.NewState == ConnectionState.Disconnected && _shouldReconnect)
            {
                // The fallback runs on every drop, so callers can get data another way while
                // reconnecting.
                if (!IsConnected)
                    _actionFallback();

                await Task.Delay(2000);
                await StartAsync();
            }
        }

        public async Task StartAsync()
        {
            try
            {
                // Start errors are swallowed; a failed start fires Disconnected again, which
                // schedules the next retry.
                await _connection.Start();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Clearing the flag first stops the Disconnected event from starting a reconnect.
        /// </summary>
        public void Stop()
        {
            _shouldReconnect = false;
            _connection.Stop();
        }
    }
}
