// Stand-in for Microsoft.AppCenter: start, log level and custom properties, recorded to the trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Info
    }

    public class CustomProperties
    {
        internal Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public CustomProperties Set(string key, string value)
        {
            Properties[key] = value;
            return this;
        }
    }

    public static class AppCenter
    {
        public static LogLevel LogLevel { get; set; }

        // The secrets are not recorded; only which services were started.
        public static void Start(string appSecret, params Type[] services)
            => Record("Start", string.Join(",", services.Select(s => s.Name)));

        public static void SetCustomProperties(CustomProperties customProperties)
            => Record("CustomProperties", Format(customProperties.Properties));

        internal static string Format(IDictionary<string, string> properties)
            => properties == null ? "" : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));

        internal static void Record(string kind, string text) => Trace.WriteLine($"[AppCenter] {kind}: {text}");
    }
}
