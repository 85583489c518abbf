using System;
using System.Net;

namespace WelmeVel.Api.RestService
{
    public class RestResponse
    {
        public RestResponse(HttpStatusCode status, bool success, string body)
        {
            StatusCode = status;
            IsSuccessStatusCode = success;
            Body = body;
        }

        public string Body { get; }

        /// <summary>
        /// Exception that happened during the request (if any).
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Indicating if the request succeeded.
        /// </summary>
        public bool IsSuccessStatusCode { get; }

        /// <summary>
        /// HTTP status code of the request (if applicable).
        /// </summary>
        public HttpStatusCode StatusCode { get; }


        /// <summary>
        /// Create response from an exception.
        /// </summary>
        /// <param name="ex">The exception that happened during the request.</param>
        /// <returns>A failed response holding the exception.</returns>
        public static RestResponse FromException(Exception ex)
        {
            return new RestResponse(HttpStatusCode.ServiceUnavailable, false, "")
            {
                Exception = ex
            };
        }
    }
}
