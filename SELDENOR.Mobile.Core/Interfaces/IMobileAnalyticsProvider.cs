/*
 * Declares a lower-level tracker in which every call takes a name. Events, timings and social
 * interactions also accept an optional string dictionary that defaults to null.
 */
using System.Collections.Generic;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IMobileAnalyticsProvider
    {
        void TrackScreen(string name);
        void TrackEvent(string name, IDictionary<string, string> properties = null);
        void TrackTiming(string name, IDictionary<string, string> properties = null);
        void TrackSocialInteractions(string name, IDictionary<string, string> properties = null);
        void TrackException(string name);
    }
}
