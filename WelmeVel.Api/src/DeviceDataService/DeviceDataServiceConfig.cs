namespace WelmeVel.Api.DeviceDataService
{
    public class DeviceDataServiceConfig : IDeviceDataServiceConfig
    {        
        private const string CREATE_DEVICE_DATA = @"/api/v1/MyoDeviceData";


        public DeviceDataServiceConfig()
        {
        }

        public string BaseUrl => ApiOrigin.Apply("https://devicedata.service.example");

        /// <summary>
        /// Path for creating the device data.
        /// </summary>
        public string CreateDeviceDataPath => CREATE_DEVICE_DATA;
    }
}
