namespace WelmeVel.Api.RestService
{
    public class RestClientFactory : IRestClientFactory
    {
        public IRestClient CreateRestClient()
        {
            return new RestClient();
        }
    }
}
