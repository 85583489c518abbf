/*
 * HTTP client abstraction used by the API services. SetUp fixes a base URL and default headers.
 * The verb methods take a path, optional per-call headers and a cancellation token, and return a
 * RestResponse whose status and body the services inspect. GetRawAsync returns the unwrapped
 * HttpResponseMessage. Each service calls IRestClientFactory.CreateRestClient in its constructor.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelmeVel.Api.RestService
{
    public interface IRestClient
    {
        Task<RestResponse> GetAsync(string url, Dictionary<string, string> headers = null, CancellationToken? ct = null);

        Task<RestResponse> PostAsync(string url, HttpContent postContent, Dictionary<string, string> headers = null, CancellationToken? ct = null);
       
        void SetUp(string baseUrl = null, Dictionary<string, string> headers = null);

        Task<RestResponse> PutAsync(string url, HttpContent putContent, Dictionary<string, string> headers = null, CancellationToken? ct = null);

        /// <summary>
        /// DELETE can carry a body, as account deletion does; pass null to send none.
        /// </summary>
        Task<RestResponse> DeleteAsync(string url,HttpContent deleteContent, Dictionary<string, string> headers = null, CancellationToken? ct = null);
        Task<HttpResponseMessage> GetRawAsync(string url, Dictionary<string, string> headers = null, CancellationToken? ct = null);
    }

    public interface IRestClientFactory
    {
        IRestClient CreateRestClient();
    }
}
