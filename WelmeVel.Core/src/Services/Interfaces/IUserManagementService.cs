using System.Threading.Tasks;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Enumerations;

namespace WelmeVel.Core.Services.Interfaces
{
    public delegate void LoginStateChangedEventHandler(object sender, bool isLoggedIn);

    public interface IUserManagementService
    {
        event LoginStateChangedEventHandler LoginStateChanged;

        bool IsOtMode { get; }

        string CurrentUserName { get; }

        bool CheckUnlockPin(string userName, string unlockPinOrPassword);

        Task CreateOrUpdateUserDataAsync(LoginData currentUser);

        Task<UserLoginState> Login(LoginData currentUser);

        UserLoginState Logout();
    }
}
