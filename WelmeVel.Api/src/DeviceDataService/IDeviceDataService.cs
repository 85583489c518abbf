/*
 * Contract for uploading one DeviceDataModel record, reporting the outcome as a boolean.
 */
using WelmeVel.Api.DeviceDataModels;
using WelmeVel.Api.RestService;
using System.Threading.Tasks;

namespace WelmeVel.Api.DeviceDataService
{
    public interface IDeviceDataService : IBaseApiClient
    {
        Task<bool> CreateDeviceDataAsync(DeviceDataModel dto);
    }
}
