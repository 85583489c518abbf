using System.Net;

namespace OBApiClients.Core
{
    /// <summary>
    /// Result of one API call. Content is only set for a success status with a body.
    /// </summary>
    public class ApiResponse<T>
    {
        public HttpStatusCode StatusCode { get; set; }

        public bool IsSuccessStatusCode { get; set; }

        public T Content { get; set; }
    }
}
