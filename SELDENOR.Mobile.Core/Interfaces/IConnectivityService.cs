/*
 * Declares a settable IsConnected flag and a ConnectivityChanged event.
 */
using System;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IConnectivityService
    {
        event EventHandler ConnectivityChanged;
        bool IsConnected { get; set; }
    }
}
