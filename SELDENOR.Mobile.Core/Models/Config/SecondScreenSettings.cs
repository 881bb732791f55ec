/*
 * Second screen settings, whose DefaultSignalRHost builds an endpoint from SignalRHost.
 */
using System;

namespace SELDENOR.Mobile.Core.Models.Config
{
    public class SecondScreenSettings
    {
        public string SignalRHost { get; set; }

        public string DefaultSignalRHost
        {
            get
            {
                // Throws if SignalRHost is null or not absolute. Keeps scheme and host and
                // prefixes the path, so "/hub?a=1" becomes "/api/signal/hub?a=1".
                var uri = new Uri(SignalRHost);
                return new Uri(uri, "/api/signal" + uri.PathAndQuery).AbsoluteUri;
            }
        }

        public int OperationBehaviour { get; set; }
    }
}
