/*
 * Supplies the device-data service's base URL and its create-record path.
 */
namespace WelmeVel.Api.DeviceDataService
{
    public interface IDeviceDataServiceConfig
    {
        string BaseUrl { get; }

        string CreateDeviceDataPath { get; }
    }
}
