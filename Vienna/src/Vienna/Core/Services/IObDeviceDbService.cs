/*
 * Loads, saves and deletes stored devices; deletion reports success as a flag.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Vienna.Core.Model;

namespace Vienna.Core.Services
{
    public interface IObDeviceDbService
    {
        Task<ObservableCollection<ObDevice>> GetDevicesAsync();
        Task SaveDeviceAsync(ObDevice device);
        Task<bool> DeleteDeviceAsync(ObDevice device);
    }
}
