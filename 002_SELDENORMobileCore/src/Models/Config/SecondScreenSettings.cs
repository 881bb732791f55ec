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
                // SignalRHost must be an absolute URI, otherwise the Uri constructor throws.
                var uri = new Uri(SignalRHost);
                return SignalRHost.Insert(SignalRHost.IndexOf(uri.AbsolutePath), "/api/signal");
            }
        }

        public int OperationBehaviour { get; set; }
    }
}
