using ObteZa.Core.Services;

namespace OBApiClients.Core
{
    /// <summary>
    /// Hands out the one key it was built with, for every API.
    /// </summary>
    public class StaticApiKeyProvider : IApiKeyProvider
    {
        private readonly string apiKey;

        public StaticApiKeyProvider(string apiKey)
        {
            this.apiKey = apiKey;
        }

        public string GetApiKey(string apiName = null)
        {
            return apiKey;
        }
    }
}
