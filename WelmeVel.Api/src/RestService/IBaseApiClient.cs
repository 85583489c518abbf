/*
 * Lets callers point an API client at a different base URL.
 */
namespace WelmeVel.Api.RestService
{
    public interface IBaseApiClient
    {
        void ReConfigure(string url);
    }
}
