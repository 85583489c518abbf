namespace WelmeVel.Api.RestService
{
    /// <summary>
    /// Base class for all http api clients.
    /// </summary>
    public class BaseApiClient : IBaseApiClient
    {
        /// <summary>
        /// The rest client used to send and receive requests.
        /// </summary>
        protected IRestClient restClient;
        protected readonly IRestClientFactory restClientFactory;

        /// <summary>
        /// Base Constructor.
        /// </summary>
        /// <param name="restClientFactory">Factory creating the rest clients.</param>
        protected BaseApiClient(IRestClientFactory restClientFactory)
        {
            this.restClientFactory = restClientFactory;
        }

        public void ReConfigure(string url)
        {
            restClient = restClientFactory?.CreateRestClient();
            restClient?.SetUp(url);
        }
    }
}
