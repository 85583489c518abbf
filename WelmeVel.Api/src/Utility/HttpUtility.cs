using System.Collections.Generic;

namespace WelmeVel.Api.Utility
{
    /// <summary>
    /// Utility class for HTTP networking.
    /// </summary>
    public static class HttpUtility
    {
        /// <summary>
        /// Builds access to token header if required.
        /// </summary>
        /// <returns>Returns dictionary with authentication token.</returns>
        /// <param name="accessToken">Access token.</param>
        public static Dictionary<string, string> BuildAuthHeader(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                return null;
            }

            return new Dictionary<string, string>
            {
                {
                    "Authorization",
                    "Bearer " + accessToken
                }
            };
        }
    }
}
