/*
 * Parses a "key=value;..." Service Bus connection string into ConnectionData once, at
 * construction. GetConnectionData returns that parsed data, and each subclass fills
 * HubConnectionString on every call: the rating provider with a fixed messages path, the push
 * provider with an installation path built from the current settings.
 */
using System;
using CommonServiceLocator;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Core.Hub
{
    public abstract class ConnectionStringProviderBase : IConnectionStringProvider
    {
        private readonly ConnectionData _connectionData;

        protected ConnectionStringProviderBase(string connectionString)
        {
            _connectionData = ParseConnectionStringData(connectionString);
        }

        public virtual ConnectionData GetConnectionData()
        {
            return _connectionData;
        }

        private ConnectionData ParseConnectionStringData(string connectionString)
        {
            ConnectionData result = new ConnectionData();
            char[] separator = new char[] { ';' };
            foreach (string item in connectionString.Split(separator))
            {
                if (item.StartsWith("Endpoint"))
                {
                    result.Endpoint = "https" + item.Substring(11);
                }
                if (item.StartsWith("SharedAccessKeyName"))
                {
                    // 20 is the length of "SharedAccessKeyName=".
                    result.SasKeyName = item.Substring(20);
                }
                if (item.StartsWith("SharedAccessKey"))
                {
                    // 16 is the length of "SharedAccessKey=". The SharedAccessKeyName item also
                    // matches this prefix and first sets SasKeyValue to its tail, so the
                    // SharedAccessKey item must come after it to overwrite the value.
                    result.SasKeyValue = item.Substring(16);
                }
            }
            return result;
        }
    }

    public class RatingHubConnectionStringProvider : ConnectionStringProviderBase
    {
        public RatingHubConnectionStringProvider() : base(
            "Endpoint=sb://rating-namespace.servicebus.example/;SharedAccessKeyName=<SAS_KEY_NAME>;SharedAccessKey=<SAS_KEY>;EntityPath=ratinghub")
        {
        }

        public override ConnectionData GetConnectionData()
        {
            var data=base.GetConnectionData();
            // Appends "ratinghub/messages" straight onto Endpoint, relying on the endpoint's
            // trailing slash.
            data.HubConnectionString = data.Endpoint + "ratinghub/messages";
            return data;
        }
    }

    public class PushHubConnectionStringProvider : ConnectionStringProviderBase
    {
        private readonly IApplicationSettings _settings;
        private const string APIVersion = "api-version=2015-04";

        public PushHubConnectionStringProvider() : base(
            "Endpoint=sb://push-namespace.servicebus.example/;SharedAccessKeyName=<SAS_KEY_NAME>;SharedAccessKey=<SAS_KEY>")
        {
            // Settings are resolved once, but the installation id is read on each
            // GetConnectionData call.
            _settings = ServiceLocator.Current.GetInstance<IApplicationSettings>();
        }

        public override ConnectionData GetConnectionData()
        {
            var data = base.GetConnectionData();
            data.HubConnectionString = GetInstallationURL(data);
            return data;
        }

        private string GetInstallationURL(ConnectionData data)
        {
            string installationURL = "installations/" + _settings.PushNotificationInstallationId + "?";
            // Gives Endpoint + "push-hub/installations/{id}?api-version=2015-04".
            return data.Endpoint + @"push-hub/" + installationURL + APIVersion ;
        }
    }
}
