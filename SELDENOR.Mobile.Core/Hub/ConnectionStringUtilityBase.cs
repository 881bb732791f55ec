/*
 * Contract for producing a SAS token from a connection string provider and a minUntilExpire value.
 */
using SELDENOR.Mobile.Core.Interfaces;

namespace SELDENOR.Mobile.Core.Hub
{
    public abstract class ConnectionStringUtilityBase
    {
        public abstract string GetSasToken(IConnectionStringProvider provider, int minUntilExpire);
    }
}
