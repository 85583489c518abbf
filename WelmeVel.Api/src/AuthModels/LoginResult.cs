/*
 * Login outcomes. AuthenticationService.Login returns only Success and throws in every other case.
 */
namespace WelmeVel.Api.AuthModels
{
    public enum LoginResult
    {
        UnknownError,
        LoginCancelled,
        LoginFailed,
        Success,
        ServiceUnavailable
    }
}
