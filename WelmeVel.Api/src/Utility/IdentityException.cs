using System;
using System.Net;
using WelmeVel.Api.SharedModels;
using Newtonsoft.Json;

namespace WelmeVel.Api.Utility
{
    public class IdentityException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public IdentityErrorModel Error { get; }
        public IdentityException(HttpStatusCode statusCode, string responseBody)
        {
            StatusCode = statusCode;
            Error = JsonConvert.DeserializeObject<IdentityErrorModel>(responseBody);
        }
    }
}
