/*
 * Supplies the activity service's base URL and its templated data path.
 */
namespace WelmeVel.Api.ActivityDataService
{
    public interface IActivityDataServiceConfig
    {
        string BaseUrl { get; }

        string GetActivityDataPath { get; }
    }
}
