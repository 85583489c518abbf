using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface IDeviceDataHelperService
    {
        Task<bool> RetrieveAndSaveDeviceDataAsync(IMyonicDeviceService deviceService);
    }
}
