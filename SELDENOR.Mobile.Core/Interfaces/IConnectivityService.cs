using System;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IConnectivityService
    {
        event EventHandler ConnecivityChanged;
        bool IsConnected { get; set; }
    }
}
