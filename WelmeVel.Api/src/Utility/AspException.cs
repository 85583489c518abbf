using System;
using System.Net;
using WelmeVel.Api.SharedModels;
using Newtonsoft.Json;

namespace WelmeVel.Api.Utility
{
    public class AspException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }
        public ErrorModel Error { get; set; }

        public AspException(HttpStatusCode statusCode, string responseBody)
        {
            StatusCode = statusCode;
            Error = JsonConvert.DeserializeObject<ErrorModel>(responseBody);
        }

        public AspException(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
            Error = new ErrorModel { Error = new System.Collections.Generic.List<string>() };
        }
    }
}
