using WelmeVel.Core.Enumerations;

namespace WelmeVel.Core.Extensions
{
    public static class UserLoginStateExtensions
    {
        public static bool IsLoggedIn(this UserLoginState state)
        {
            return state == UserLoginState.LoggedInTr;
        }
    }
}
