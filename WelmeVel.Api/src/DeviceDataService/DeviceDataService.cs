using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.DeviceDataModels;
using WelmeVel.Api.RestService;
using WelmeVel.Api.Utility;

namespace WelmeVel.Api.DeviceDataService
{
    public class DeviceDataService : BaseApiClient, IDeviceDataService
    {
        private readonly IAuthService authService;

        private readonly IDeviceDataServiceConfig deviceDataServiceConfig;

        public DeviceDataService(IAuthService authService,
            IDeviceDataServiceConfig deviceDataServiceConfig,
            IRestClientFactory restClientFactory
            ) : base(restClientFactory)
        {
            this.authService = authService;
            this.deviceDataServiceConfig = deviceDataServiceConfig;
            restClient = restClientFactory.CreateRestClient();
            restClient.SetUp(deviceDataServiceConfig.BaseUrl);
        }

        public async Task<bool> CreateDeviceDataAsync(DeviceDataModel dto)
        {
            var authHeaders = HttpUtility.BuildAuthHeader(await authService.GetAccessToken());
            var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
            var response = await restClient.PostAsync(deviceDataServiceConfig.CreateDeviceDataPath, content, authHeaders);
            return response.IsSuccessStatusCode;
        }
    }
}
