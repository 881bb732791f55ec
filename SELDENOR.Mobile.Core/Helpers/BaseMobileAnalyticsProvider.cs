/*
 * Base for analytics providers that turns event data into plain values: a property map becomes
 * "key=value" items joined by "|", an exception becomes its message and stack trace, and a type
 * tag is merged with caller properties into one dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELDENOR.Mobile.Core.Helpers
{
    public class BaseMobileAnalyticsProvider
    {
        protected BaseMobileAnalyticsProvider()
        {

        }

        protected string ConvertParametersToString(IDictionary<string, string> properties)
        {
            if (properties != null)
            {
                List<string> props = new List<string>();
                foreach (var key in properties.Keys)
                {
                    string extra = key + "=" + properties[key];
                    props.Add(extra);
                }
                // Null gives an empty string, and so does an empty map; the order of items follows
                // the map's own key order.
                return string.Join("|", props.ToArray());
            }
            return string.Empty;
        }

        protected string ConvertExceptionToString(Exception exception)
        {
            return exception.Message + " | " + exception.StackTrace;
        }

        protected Dictionary<string, string> CreateParametersByType(string type, IDictionary<string, string> properties)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"Type", type}
            };
            // The "Type" entry always wins: a caller key named "Type" is filtered out before the
            // merge, so ToDictionary never meets a duplicate key. Example: type "Click" with
            // {Type=X, a=1} gives {Type=Click, a=1}.
            if (properties != null)
                parameters = parameters.Concat(properties.Where(p => !parameters.Keys.Contains(p.Key)))
                    .ToDictionary(p => p.Key, p => p.Value);

            return parameters;
        }
    }
}
