/*
 * Declares one call that returns the ConnectionData the app uses.
 */
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IConnectionStringProvider
    {
        ConnectionData GetConnectionData();
    }
}
