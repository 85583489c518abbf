/*
 * Contract for the account and identity operations implemented by AuthenticationService: sign-in
 * state, login and registration, password management, token access, invitations, organisation
 * links and account deletion. Login only holds tokens in memory; SaveToken must follow it to
 * persist them and fire OnUserLogin. GetAccessToken returns an empty string rather than throwing
 * when no usable token exists.
 */
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.RestService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelmeVel.Api.AuthService
{
    public interface IAuthService :IBaseApiClient
    {
        Task<bool> CheckIsLoggedIn();
        Task<bool> WasPreviouslyLoggedIn();
        Task<LoginResult> Login(string username, string password);
        Task<RegisterResult> Register(string username, string password, string firstname, string lastname, string language, string country, string clientName, List<AcceptedAgreementDocument> acceptedAgreementDocuments);
        Task<bool> ResetPassword(string email);
        Task<bool> ChangePassword(string currentPassword, string newPassword);
        event Action OnUserLogin;
        string Email { get; }
        Task<string> GetCurrentUserId();
        Task<string> GetAccessToken();
        Task Logout();
        Task<List<InvitationDto>> GetInvitationsAsync(bool includeDismissed = false);
        Task<bool> UpdateInvitationAsync(string userId, InvitationDto dto);
        Task<bool> RemovePatientFromOrganisationsAsync(string organisationId, string patientId);
        Task<List<OrganisationDto>> GetAssignedOrganisationsAsync();

        Task<bool> Delete(string userId, string password, string accessToken);
        Task SaveToken(string username);
    }
}
