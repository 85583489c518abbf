/*
 * Organisation connection kinds. AuthenticationService sends Patient's value 2 when it lists
 * organisations.
 */
namespace WelmeVel.Api.AuthService
{
    public enum OrganisationConnectType
    {
        Member = 1,
        Patient = 2,
    }
}
