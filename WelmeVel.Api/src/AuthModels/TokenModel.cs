/*
 * Token response from the identity service's sign-in endpoint, plus an expiry time computed
 * locally.
 */
using Newtonsoft.Json;
using System;

namespace WelmeVel.Api.AuthModels
{
    public class TokenModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int Expires { get; set; } //seconds of the access token expiring

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// AuthenticationService sets this from Expires. The getter is private, so only IsExpired
        /// reads it.
        /// </summary>
        [JsonProperty("expire_date")]
        public DateTime ExpireDate { private get; set; }

        public bool IsExpired()
        {
            // Compares against local time. An ExpireDate that was never set holds the minimum
            // DateTime, so the token counts as expired.
            return DateTime.Now > ExpireDate ? true : false;
        }
    }
}
