/*
 * Groups a hub connection string, an endpoint and a shared-access key name and value for one
 * connection.
 */
namespace SELDENOR.Mobile.Core.Models
{
    public class ConnectionData
    {
        public string HubConnectionString { get; set; }
        public string Endpoint { get; set; }
        public string SasKeyName { get; set; }
        public string SasKeyValue { get; set; }
    }
}
