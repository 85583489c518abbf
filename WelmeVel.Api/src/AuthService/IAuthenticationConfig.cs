/*
 * Supplies the identity service's base URL, client credentials and endpoint paths. Some paths
 * carry {userId}, {id} or {patientId} placeholders that AuthenticationService replaces.
 */
namespace WelmeVel.Api.AuthService
{
    public interface IAuthenticationConfig
    {
        string AssignedOrganisationsPath { get; }
        string BaseUrl { get; }
        string ChangePasswordPath { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string DeleteAccountPath { get; }
        string GetInvitationsPath { get; }
        string RegisterPath { get; }
        string RemovePatientFromOrganisationsPath { get; }
        string ResetPasswordPath { get; }
        string SignInPath { get; }
        string UpdateInvitationsPath { get; }
    }
}
