namespace ObteZa.Core.Services
{
    /// <summary>
    /// Looks up the API key for a named service.
    /// </summary>
    public interface IApiKeyProvider
    {
        /// <summary>
        /// Get API Key for requested API service
        /// </summary>
        /// <param name="apiName">API service name, default is null.</param>
        string GetApiKey(string apiName = null);
    }
}
