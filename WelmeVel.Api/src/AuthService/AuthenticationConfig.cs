namespace WelmeVel.Api.AuthService
{
    public class AuthenticationConfig : IAuthenticationConfig
    {
        private const string TEST_CLIENT_ID = @"YOUR_CLIENT_ID";
        private const string CLIENT_SECRET = @"YOUR_CLIENT_SECRET";

        private const string SIGN_IN_PATH = "connect/token";
        private const string REGISTER_PATH = "api/v2/Account/register";
        private const string RESET_PASSWORD_PATH = "api/v2/Account/forgetpassword";
        private const string CHANGE_PASSWORD_PATH = "api/v2/Account/changepassword";
        private const string GET_INVITATIONS_PATH = @"/api/v2/Invitations";
        private const string UPDATE_INVITATION_PATH = @"/api/v2/Invitations/action/{userId}";
        private const string ASSIGNED_ORGANISATIONS_PATH = @"/api/v2/Organisations";
        private const string REMOVE_PATIENT_FROM_ORGANISATION_PATH = @"/api/v2/Organisations/{id}/patients/{patientId}";
        private const string DELETE_ACCOUNT_PATH = @"/api/v2/Account/{userId}";

        public AuthenticationConfig() { }

        public string BaseUrl => ApiOrigin.Apply(@"https://auth.service.example");

        public string ClientId => TEST_CLIENT_ID;

        public string ClientSecret => CLIENT_SECRET;

        public string SignInPath => SIGN_IN_PATH;

        public string RegisterPath => REGISTER_PATH;

        public string ResetPasswordPath => RESET_PASSWORD_PATH;

        public string ChangePasswordPath => CHANGE_PASSWORD_PATH;

        public string GetInvitationsPath => GET_INVITATIONS_PATH;

        public string UpdateInvitationsPath => UPDATE_INVITATION_PATH;

        public string AssignedOrganisationsPath => ASSIGNED_ORGANISATIONS_PATH;

        public string RemovePatientFromOrganisationsPath => REMOVE_PATIENT_FROM_ORGANISATION_PATH;

        public string DeleteAccountPath => DELETE_ACCOUNT_PATH;
    }
}
