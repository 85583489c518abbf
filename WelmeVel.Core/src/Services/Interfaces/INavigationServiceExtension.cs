using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    /// <summary>
    /// The app's additions to the navigation service (implemented by MyonicNavigationService).
    /// </summary>
    public interface INavigationServiceExtension
    {
        Task PopNavigationStackUntilPageKey(string pageKey);

        Task GoToReconnectionModalPageAsync();
    }
}
