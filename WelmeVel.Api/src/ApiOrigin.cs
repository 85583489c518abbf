using System;

namespace WelmeVel.Api
{
    /// <summary>
    /// The setting WELMEVEL_API_URL: when set, every backend URL goes to that origin with its own
    /// path and query; unset, a URL stays as written.
    /// </summary>
    public static class ApiOrigin
    {
        public static string Apply(string url)
        {
            var origin = Environment.GetEnvironmentVariable("WELMEVEL_API_URL");
            if (string.IsNullOrEmpty(origin)) return url;

            var pathAndQuery = new Uri(url).PathAndQuery;
            return origin.TrimEnd('/') + (pathAndQuery == "/" ? "" : pathAndQuery);
        }
    }
}
