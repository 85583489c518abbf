using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface IWebSyncService
    {
        Task OneTimeSynchronization();
    }
}
