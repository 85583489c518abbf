/*
 * Fetches activity counters for one user and device over a date range from the activity-data
 * service. It takes a bearer token from IAuthService, fills the configured path template and query
 * string, and deserializes the JSON body into a list of ActivityCounterDto.
 */
using WelmeVel.Api.ActivityDataModels;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.RestService;
using WelmeVel.Api.Utility;
using Newtonsoft.Json;
using OBApiClients.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelmeVel.Api.ActivityDataService
{
    public class ActivityDataService : BaseApiClient, IActivityDataService
    {
        private readonly IAuthService authService;
        private readonly IActivityDataServiceConfig activityDataServiceConfig;


        public ActivityDataService(IAuthService authService, IActivityDataServiceConfig activityDataServiceConfig, IRestClientFactory restClientFactory) : base(restClientFactory)
        {
            this.authService = authService;
            this.activityDataServiceConfig = activityDataServiceConfig;

            // Builds its own rest client and points it at the configured base URL before any
            // request is made.
            restClient = restClientFactory.CreateRestClient();
            restClient.SetUp(activityDataServiceConfig.BaseUrl);
        }

        public async Task<List<ActivityCounterDto>> GetActivityDataAsync(string userId, string deviceId, DateTime startDate,  DateTime endDate, string dateRangeCategory)
        {

            var accessToken = await authService.GetAccessToken();
            var headers = HttpUtility.BuildAuthHeader(accessToken);

            // The {userId} and {deviceId} placeholders in the configured path are replaced with
            // the arguments as given.
            var url = activityDataServiceConfig.GetActivityDataPath.Replace("{userId}", userId).Replace("{deviceId}", deviceId);
            // Only the date part is sent, as zero-padded year-month-day. The category is
            // lower-cased, so "Weekly" becomes "weekly". A null category throws at ToLower before
            // any request goes out.
            var urlParameters = new Dictionary<string, string>
             {
                 { "startDate", startDate.ToString("yyyy-MM-dd") },
                 { "endDate", endDate.ToString("yyyy-MM-dd") },
                 { "dateRangeCategory", dateRangeCategory.ToLower() },
             };

            var result = await restClient.GetAsync(url + ApiClientUtility.BuildQueryString(urlParameters), headers);
            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<ActivityCounterDto>>(result.Body);
            }

            // Any non-success status raises AspException carrying only the status code.
            throw new AspException(result.StatusCode);
        }
    }
}
