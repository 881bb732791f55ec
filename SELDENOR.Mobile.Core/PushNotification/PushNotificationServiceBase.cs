using CommonServiceLocator;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using SELDENOR.Mobile.Core.Hub;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Helpers;

namespace SELDENOR.Mobile.Core.PushNotification
{
    /// <summary>
    /// Registers or removes this device with the notification hub; derived classes supply the
    /// platform string sent in each installation.
    /// </summary>
    public abstract class PushNotificationServiceBase
    {
        private IApplicationSettings _settings;
        private string _userSID;
        private IConnectionStringProvider _connectionStringProvider;
        protected abstract string Platform { get; }

        /// <summary>
        /// Resolved from the service locator on every access, so a ConnectionStringUtilityBase must
        /// be registered before either request is made.
        /// </summary>
        protected ConnectionStringUtilityBase ConnectionStringUtility { get { return CommonServiceLocator.ServiceLocator.Current.GetInstance<ConnectionStringUtilityBase>(); } }

        /// <summary>
        /// Must run before either request method, since both read the settings and the connection
        /// provider set here.
        /// </summary>
        public void Init(IApplicationSettings settings, string userSID = null)
        {
            _settings = settings;
            _userSID = userSID;
            _connectionStringProvider = new PushHubConnectionStringProvider();
        }

        /// <summary>
        /// Create a push installation.
        /// </summary>
        public async void CreateOrUpdateInstallationAsync(string channel, string[] tags)
        {
            // Being async void, callers cannot await or observe failures; every exception is
            // caught and reported to analytics instead of thrown.
            try
            {
                // Copies the caller's tags, so adding the user tag never changes the array passed
                // in; a null tags array throws here and lands in the catch.
                List<string> newTags = new List<string>(tags);
                // Create a device installation with template.
                DeviceInstallation installation = new DeviceInstallation
                {
                    installationId = _settings.PushNotificationInstallationId.ToString(),
                    platform = this.Platform,
                    pushChannel = channel,
                    appId = "tv2live"
                };

                // If we have a user - append "userid" prefixed tag and include the user ID in the payload
                // This allows the notify API to include the user ID in its payload
                if (!String.IsNullOrEmpty(_userSID))
                {
                    if (!newTags.Contains("userid:" + _userSID))
                    {
                        // Append "userid:" prefix
                        newTags.Add("userid:" + _userSID);
                    }

                    // Set only when a user SID was given; otherwise the JSON carries a null user.
                    installation.user = _userSID;
                }

                // Set the tags
                installation.tags = newTags.ToArray();

                // Compute the SaS Token
                string sasToken = this.ConnectionStringUtility.GetSasToken(this._connectionStringProvider, 60);

                // send a PUT request to notification hub installations endpoint containing the installation object
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    // Serialized after the tags are assigned, so the user tag is included in the
                    // body.
                    var serializedObject = JsonConvert.SerializeObject(installation);
                    // The token is requested with 60 as its lifetime argument and is computed
                    // fresh for each request.
                    httpClient.DefaultRequestHeaders.Add("Authorization", sasToken);
                    // The request URI is the hub connection string itself, read from the provider
                    // on each call.
                    var uri = new Uri(_connectionStringProvider.GetConnectionData().HubConnectionString);

                    // send a PUT request to notification hub installations endpoint containing the installation object
                    await httpClient.PutAsync(uri, new System.Net.Http.StringContent(serializedObject, Encoding.UTF8, "application/json"));
                }
            }
            catch (Exception ex)
            {
                // A failed registration is reported and dropped; there is no retry.
                MobileAnalytics.TrackHandledException(ex, string.Empty, "CreateOrUpdateInstallationAsync");
            }
        }

        /// <summary>
        /// Delete the current installation
        /// </summary>
        public async void DeleteInstallationAsync()
        {
            // Same fire-and-forget pattern as the create call: failures go only to analytics.
            try
            {
                // Compute the SaS Token
                string sasToken = this.ConnectionStringUtility.GetSasToken(this._connectionStringProvider, 60);

                // Sends no body; the target is the same URI used for the PUT.
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("Authorization", sasToken);

                    var uri = new Uri(_connectionStringProvider.GetConnectionData().HubConnectionString);

                    // send a DELETE request to notification hub installations endpoint
                    await httpClient.DeleteAsync(uri);
                }
            }
            catch (Exception ex)
            {
                // A failed delete is reported and dropped, leaving the hub installation in place.
                MobileAnalytics.TrackHandledException(ex, string.Empty, "DeleteInstallationAsync");
            }
        }
    }
}
