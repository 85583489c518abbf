using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelmeVel.Api.RestService
{
    /// <summary>
    /// The REST web request client for send, post, put and delete requests to an external server.
    /// </summary>
    public class RestClient : IRestClient
    {
        private readonly HttpClient client;

        /// <summary>
        /// Base constructor for rest client.
        /// Create new instance with default http client.
        /// </summary>
        public RestClient()
        {
            client = new HttpClient();
        }

        public void SetUp(string baseUrl, Dictionary<string, string> headers = null)
        {
            if (!string.IsNullOrEmpty(baseUrl))
                client.BaseAddress = new Uri(baseUrl);

            client.DefaultRequestHeaders.Clear();

            if (headers != null)
            {
                foreach (string header in headers.Keys)
                {
                    client.DefaultRequestHeaders.Add(header, headers[header]);
                }
            }
        }

        public async Task<RestResponse> GetAsync(string url,
            Dictionary<string, string> headers = null,
            CancellationToken? ct = null)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = new Uri(url, UriKind.Relative),
                Method = HttpMethod.Get
            };

            HttpResponseMessage response;

            if (headers != null)
            {
                foreach (string header in headers.Keys)
                {
                    request.Headers.Add(header, headers[header]);
                }
            }

            try
            {
                response = await client.SendAsync(request, ct ?? CancellationToken.None);
            }
            catch (Exception ex)
            {
                return RestResponse.FromException(ex);
            }

            return await ParseResponse(response);
        }

        public async Task<HttpResponseMessage> GetRawAsync(string url,
            Dictionary<string, string> headers = null,
            CancellationToken? ct = null)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = new Uri(url, UriKind.Relative),
                Method = HttpMethod.Get
            };

            if (headers != null)
            {
                foreach (string header in headers.Keys)
                {
                    request.Headers.Add(header, headers[header]);
                }
            }

            try
            {
                return await client.SendAsync(request, ct ?? CancellationToken.None);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<RestResponse> PostAsync(string url, HttpContent postContent,
            Dictionary<string, string> headers = null,
            CancellationToken? ct = null)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = new Uri(url, client.BaseAddress == null ? UriKind.Absolute : UriKind.Relative),
                Method = HttpMethod.Post,
                Content = postContent
            };

            HttpResponseMessage response;

            if (headers != null)
            {
                foreach (string header in headers.Keys)
                {
                    request.Headers.Add(header, headers[header]);
                }
            }

            try
            {
                response = await client.SendAsync(request, ct ?? CancellationToken.None);
            }
            catch (Exception e)
            {
                return RestResponse.FromException(e);
            }

            return await ParseResponse(response);
        }

        public async Task<RestResponse> PutAsync(string url, HttpContent putContent,
            Dictionary<string, string> headers = null,
            CancellationToken? ct = null)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = new Uri(url, UriKind.Relative),
                Method = HttpMethod.Put,
                Content = putContent
            };

            HttpResponseMessage response;

            if (headers != null)
            {
                foreach (string header in headers.Keys)
                {
                    request.Headers.Add(header, headers[header]);
                }
            }

            try
            {
                response = await client.SendAsync(request, ct ?? CancellationToken.None);
            }
            catch (Exception ex)
            {
                return RestResponse.FromException(ex);
            }

            return await ParseResponse(response);
        }

        public async Task<RestResponse> DeleteAsync(string url, HttpContent deleteContent,
            Dictionary<string, string> headers = null,
            CancellationToken? ct = null)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = new Uri(url, UriKind.Relative),
                Method = HttpMethod.Delete,
                Content = deleteContent
            };

            HttpResponseMessage response;

            if (headers != null)
            {
                foreach (string header in headers.Keys)
                {
                    request.Headers.Add(header, headers[header]);
                }
            }

            try
            {
                response = await client.SendAsync(request, ct ?? CancellationToken.None);
            }
            catch (Exception ex)
            {
                return RestResponse.FromException(ex);
            }

            return await ParseResponse(response);
        }

        private async Task<RestResponse> ParseResponse(HttpResponseMessage response)
        {
            if (response == null)
            {
                return new RestResponse(System.Net.HttpStatusCode.NotFound, false, "no response");
            }

            string body = await response.Content.ReadAsStringAsync();

            RestResponse result = new RestResponse(response.StatusCode, response.IsSuccessStatusCode, body);

            return result;
        }
    }
}
