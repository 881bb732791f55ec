using System;
using SELDENOR.Mobile.Core.Interfaces;
using Xamarin.Essentials;

namespace SELDENOR.Mobile.Vote.Platform
{
    /// <summary>
    /// Connectivity service.
    /// </summary>
    public class ConnectivityService : IConnectivityService
    {
        /// <summary>
        /// Connectivity changed event.
        /// </summary>
        public event EventHandler ConnectivityChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SELDENOR.Mobile.Vote.Platform.ConnectivityService"/> class.
        /// </summary>
        public ConnectivityService()
        {
            // Subscribe before reading the current state so a change that lands between the two
            // steps is still delivered. The handler stays attached for the life of the process,
            // which suits a container singleton.
            Connectivity.ConnectivityChanged += Current_ConnectivityChanged;
            IsConnected = Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only full internet access counts as connected. Local, constrained or no access all
            // give false.
            IsConnected = e.NetworkAccess == NetworkAccess.Internet;
            ConnectivityChanged?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected { get; set; }
    }
}
