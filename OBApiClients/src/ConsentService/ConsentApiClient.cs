using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OBApiClients.ConsentService.Dtos;
using OBApiClients.Core;
using OBApiClients.Core.Interfaces;
using ObteZa.Core.Services;

namespace OBApiClients.ConsentService
{
    /// <summary>
    /// Consent service client on the given HttpClient (its BaseAddress is the service). Sends the
    /// API key when there is one and the bearer token when the user is logged in. Network failures
    /// come back as 503 with no content.
    /// </summary>
    public class ConsentApiClient : IConsentApiClient
    {
        private const string CONTENT_PATH = "/api/v1/agreement-documents/{0}/versions/{1}/contents/{2}";
        private const string AGREEMENTS_PATH = "/api/v1/users/{0}/agreements";
        private const string AGREEMENT_CONTENTS_PATH = "/api/v1/users/{0}/agreement-contents";

        private readonly HttpClient httpClient;
        private readonly IApiKeyProvider apiKeyProvider;
        private readonly ITokenProvider tokenProvider;

        public ConsentApiClient(HttpClient httpClient, IApiKeyProvider apiKeyProvider, ITokenProvider tokenProvider)
        {
            this.httpClient = httpClient;
            this.apiKeyProvider = apiKeyProvider;
            this.tokenProvider = tokenProvider;
        }

        public Task<ApiResponse<AgreementDocumentContentDto>> GetAgreementDocumentContentAsync(string agreementDocumentId, string version, string language, bool authorize = true)
        {
            return SendAsync<AgreementDocumentContentDto>(HttpMethod.Get, Path(CONTENT_PATH, agreementDocumentId, version, language), null, authorize);
        }

        public string GetAgreementDocumentContentBlobDownloadLinkAsync(string agreementDocumentId, string versionId, string language)
        {
            return Path(CONTENT_PATH, agreementDocumentId, versionId, language) + "/blob";
        }

        public Task<ApiResponse<List<AgreementDto>>> GetAgreementsAsync(string userId, string agreementDocumentId, string partnerExternalId = null)
        {
            var parameters = new Dictionary<string, string> { { "agreementDocumentId", agreementDocumentId } };
            if (partnerExternalId != null) parameters.Add("partnerExternalId", partnerExternalId);

            return SendAsync<List<AgreementDto>>(HttpMethod.Get, Path(AGREEMENTS_PATH, userId) + ApiClientUtility.BuildQueryString(parameters), null, true);
        }

        public Task<ApiResponse<AgreementDto>> AddOrUpdateAgreementAsync(string userId, AgreementDto agreement)
        {
            return SendAsync<AgreementDto>(HttpMethod.Put, Path(AGREEMENTS_PATH, userId), agreement, true);
        }

        public Task<ApiResponse<List<AgreementDocumentContentDto>>> GetAgreementContentsForUserAsync(string userId, string language, string agreementDocumentIds, bool required = true, bool includeAccepted = false)
        {
            var parameters = new Dictionary<string, string>
            {
                { "language", language },
                { "documentIds", agreementDocumentIds },
                { "required", required.ToString() },
                { "includeAccepted", includeAccepted.ToString() },
            };

            return SendAsync<List<AgreementDocumentContentDto>>(HttpMethod.Get, Path(AGREEMENT_CONTENTS_PATH, userId) + ApiClientUtility.BuildQueryString(parameters), null, true);
        }

        private static string Path(string format, params string[] segments)
        {
            return string.Format(format, Array.ConvertAll(segments, Uri.EscapeDataString));
        }

        private async Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, string path, object body, bool authorize)
        {
            var request = new HttpRequestMessage(method, path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            var apiKey = apiKeyProvider.GetApiKey();
            if (!string.IsNullOrEmpty(apiKey))
                request.Headers.Add("X-Api-Key", apiKey);

            var token = authorize ? await tokenProvider.GetToken() : null;
            if (!string.IsNullOrEmpty(token))
                request.Headers.Add("Authorization", "Bearer " + token);

            try
            {
                var response = await httpClient.SendAsync(request);
                var result = new ApiResponse<T> { StatusCode = response.StatusCode, IsSuccessStatusCode = response.IsSuccessStatusCode };
                var json = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode && !string.IsNullOrEmpty(json))
                    result.Content = JsonConvert.DeserializeObject<T>(json);
                return result;
            }
            catch (Exception)
            {
                return new ApiResponse<T> { StatusCode = System.Net.HttpStatusCode.ServiceUnavailable };
            }
        }
    }
}
