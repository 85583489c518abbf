using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface IBluetoothPermissionService
    {
        bool HasBluetoothPermission();

        Task OpenAppSettings();
    }
}
