/*
 * Supplies the activity service's base URL and the path template for fetching activity data for
 * one user and device.
 */
namespace WelmeVel.Api.ActivityDataService
{
    /// <summary>
    /// Fixed production endpoint for the activity service.
    /// </summary>
    public class ActivityDataServiceConfig : IActivityDataServiceConfig
    {
        public string BaseUrl => ApiOrigin.Apply(ApiUrls.ACTIVITY_DATA_SERVICE_BASE_URL);

        /// <summary>
        /// The braced userId and deviceId are literal placeholders that the caller must replace.
        /// </summary>
        private const string GET_ACTIVITY_DATA_PATH = "/api/v1/myo-remote-diagnostics/get-activity/{userId}/{deviceId}";

        public string GetActivityDataPath => GET_ACTIVITY_DATA_PATH;
    }
}
