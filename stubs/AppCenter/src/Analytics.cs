// Stand-in for Microsoft.AppCenter.Analytics: events are recorded to the trace.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
            => AppCenter.Record("Event", $"{name} {AppCenter.Format(properties)}");
    }
}
