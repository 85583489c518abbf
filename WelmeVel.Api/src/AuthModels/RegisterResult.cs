/*
 * Registration outcomes. Register returns every value except AutoLoginFailed.
 */
namespace WelmeVel.Api.AuthModels
{
    public enum RegisterResult
    {
        UnknownError,
        AlreadyLoggedIn,
        AutoLoginFailed,
        Success,
        ServiceUnavailable,
        EmailAlreadyInUse
    }


}
