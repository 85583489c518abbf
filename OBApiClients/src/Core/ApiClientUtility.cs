using System;
using System.Collections.Generic;
using System.Linq;

namespace OBApiClients.Core
{
    public static class ApiClientUtility
    {
        /// <summary>
        /// Builds "?a=1&amp;b=2" with encoded values, or "" for no parameters, so the result can be
        /// appended to a path as it is.
        /// </summary>
        public static string BuildQueryString(Dictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0) return string.Empty;

            return "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
        }
    }
}
