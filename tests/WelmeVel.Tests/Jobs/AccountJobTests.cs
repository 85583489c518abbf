using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Storage.Core;
using Newtonsoft.Json.Linq;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Entities;
using Xunit;
using static WelmeVel.Tests.Jobs.JobApp;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>
    /// The web account, consents, invitations, statistics and sync (scripts in tests/jobs;
    /// the backend's state is read through its routes).
    /// </summary>
    [Collection("Android")]
    public class AccountJobTests
    {
        private const string Email = "anna@example.org";
        private const string Password = "Secret123";
        // The host's simulated prosthesis, named <device>_<serial> as the device code reads it.
        private const string DeviceName = "OB_MyoPlus_SN1042";

        [Fact]
        public async Task Job1SignUpRegistersTheAccountWithTheTermsOfUse()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("account-1-sign-up.txt");
            Assert.Contains("== MyEvvodorReminderDialog ==", printed);
            Assert.StartsWith("== Account management ==\n[1] Label: Account management\n[2] Button: Account settings | anna@example.org", LastScreen(printed));

            var token = await Token(app, Password);
            var agreements = await Get(app, token, $"/api/v1/users/{UserId(token)}/agreements?agreementDocumentId=T_MYOB");
            Assert.Equal(0, (int)agreements.Single()["status"]);
        }

        [Fact]
        public async Task Job1ATakenEmailAndAnInvalidOneAreRefused()
        {
            using var app = await StartAsync();
            await Send(app, HttpMethod.Post, "/api/v2/Account/register", new { email = Email, password = "Other1234", firstname = "Ann", lastname = "Other" });
            var printed = app.RunJob("account-1-sign-up.txt");
            Assert.Contains("Label: An account with this email address already exists.", LastScreen(printed));

            Assert.Null(await Token(app, Password));

            printed = app.Run("type 7 anna@example");
            Assert.Contains("[8] Label: The email address is not valid.", LastScreen(printed));
        }

        [Fact]
        public async Task Job2LoginAsksThePendingConsentAndTheTokenOutlivesARestart()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("account-1-sign-up.txt") + app.RunJob("account-2-log-in.txt");
            Assert.Contains("[2] Label: We have sent you an email with a link to reset your password.", printed);
            Assert.Contains("[2] Label: Consent for Myo Plus", printed);
            Assert.StartsWith("== Account management ==", LastScreen(printed));
            var token = await Token(app, Password);
            var agreements = await Get(app, token, $"/api/v1/users/{UserId(token)}/agreements?agreementDocumentId=CA_MYO_PLUS");
            Assert.Equal(0, (int)agreements.Single()["status"]);

            await app.RestartAsync();
            printed = app.Run("menu", "tap 5", "wait 500");
            Assert.StartsWith("== Account management ==\n[1] Label: Account management\n[2] Button: Account settings | anna@example.org", LastScreen(printed));
        }

        [Fact]
        public async Task Job2AWrongPasswordSaysSo()
        {
            using var app = await StartAsync();
            app.RunJob("account-1-sign-up.txt");
            var printed = app.Run("tap 4", "type 2 anna@example.org", "type 3 Wrong1234", "tap 5", "tap 8", "wait 500");
            Assert.Contains("[4] Label: The email address or password is incorrect.", LastScreen(printed));
            Assert.False(await app.Get<IAuthService>().CheckIsLoggedIn());
        }

        [Fact]
        public async Task Job3AnInvitationIsAcceptedThenItsAgreementWithdrawn()
        {
            using var app = await StartAsync();
            var organisation = await Invite(app);
            var printed = app.RunJob("account-1-sign-up.txt") + app.RunJob("account-3-invitation.txt");
            Assert.Contains("[4] Item: Clinic Nord | Pending | >", printed);
            Assert.Contains("[1] Label: You are now connected with Clinic Nord.", printed);
            Assert.Contains("[4] Item: Clinic Nord | Accepted | >", printed);
            Assert.Contains("[1] Label: The connection with Clinic Nord has been cancelled.", printed);
            Assert.StartsWith("== MyEvvodorLoginPage ==", LastScreen(printed));

            var token = await Token(app, Password);
            var userId = UserId(token);
            Assert.Empty(await Get(app, token, "/api/v2/Organisations?connectionType=2"));
            var agreement = (await Get(app, token, $"/api/v1/users/{userId}/agreements?agreementDocumentId=CU_MYOB_ORGA&partnerExternalId={organisation}")).Single();
            Assert.Equal(2, (int)agreement["status"]);
        }

        [Fact]
        public async Task Job3ContinueBeforeTheTickLeavesTheInvitationOpen()
        {
            using var app = await StartAsync();
            await Invite(app);
            app.RunJob("account-1-sign-up.txt");
            var printed = app.Run("menu", "tap 3", "menu", "tap 5", "wait 500", "tap 4", "tap 11", "wait 500");
            Assert.StartsWith("== OrganisationDialog ==", LastScreen(printed));
            Assert.Empty(await Get(app, await Token(app, Password), "/api/v2/Organisations?connectionType=2"));
        }

        [Fact]
        public async Task Job4TermsWithdrawnAskedAgainThenTheAccountIsDeleted()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("account-1-sign-up.txt") + app.RunJob("account-4-account-settings.txt");
            Assert.Contains("[5] Button: Terms of use | Given", printed);
            Assert.Contains("[2] Label: Terms of use updated", printed);
            Assert.Contains("[5] Label: The password is wrong.", printed);
            Assert.Contains("[1] Label: Your account has been deleted.", printed);
            Assert.StartsWith("== MyEvvodorLoginPage ==", LastScreen(printed));
            Assert.Null(await Token(app, Password));
        }

        [Fact]
        public async Task Job4AWrongPasswordKeepsTheAccount()
        {
            using var app = await StartAsync();
            app.RunJob("account-1-sign-up.txt");
            var printed = app.Run("tap 2", "wait 500", "tap 3", "type 4 Wrong1234", "tap 6", "tap 2", "wait 500");
            Assert.Contains("[5] Label: The password is wrong.", LastScreen(printed));
            Assert.NotNull(await Token(app, Password));
        }

        [Fact]
        public async Task Job5ResumeAsksConsentAndInvitationAndTheLogIsUploaded()
        {
            using var app = await StartAsync();
            await Invite(app);
            var printed = app.RunJob("account-1-sign-up.txt") + app.RunJob("account-5-background.txt");
            Assert.Contains("> wait 5000 GenericConsentDialog\n== GenericConsentDialog ==", printed);
            Assert.Contains("[1] Label: The connection with Clinic Nord has been cancelled.", printed);

            var logs = (await app.Get<IStorageService>().ReadAllFromDatabaseAsync<LocalDeviceData>()).ToList();
            Assert.NotEmpty(logs);
            Assert.All(logs, log => Assert.True(log.IsSynchronized));
            var token = await Token(app, Password);
            var userId = UserId(token);
            Assert.NotNull((DateTime?)(await Get(app, token, $"/api/v1/myo-remote-diagnostics/get-activity/{userId}/{DeviceName}?startDate=2000-01-01&endDate=2100-01-01&dateRangeCategory=yearly")).Single()["lastUploadDate"]);
            Assert.Equal(3, (int)(await Get(app, token, "/api/v2/Invitations?includeDismissed=True")).Single()["invitationState"]);
        }

        [Fact]
        public async Task Job5NoUploadWithoutTheDataSharingConsent()
        {
            using var app = await StartAsync();
            app.RunJob("account-1-sign-up.txt");
            // paired, then the consent asked on resume is cancelled
            app.Run(JobApp.ScriptParts("account-5-background.txt", "to the background")[0], "sleep", "resume", "wait 1000", "tap 11", "wait 1000");
            var logs = (await app.Get<IStorageService>().ReadAllFromDatabaseAsync<LocalDeviceData>()).ToList();
            Assert.NotEmpty(logs);
            Assert.All(logs, log => Assert.False(log.IsSynchronized));
        }

        [Fact]
        public async Task Job5TheLogTellsAHandItDoesNotKnow()
        {
            using var app = await StartAsync(null, "WELMEVEL_PROSTHESIS_HAND=none");
            app.RunJob("account-1-sign-up.txt");
            app.Run(JobApp.ScriptParts("account-5-background.txt", "to the background")[0]);
            var logs = (await app.Get<IStorageService>().ReadAllFromDatabaseAsync<LocalDeviceData>()).ToList();
            Assert.True((bool)JObject.Parse(Assert.Single(logs).Data)["isInvalidTerminalDevice"]);
        }

        [Fact]
        public async Task Job6StatisticsShowTheUploadedGripsAndNeedTheLogin()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("account-1-sign-up.txt") + app.RunJob("account-6-statistics.txt");
            // before the data-sharing consent nothing is uploaded: no counts, and no error
            Assert.DoesNotContain("An internal error occurred.", printed);
            Assert.Contains("[14] Label: Power grip\n[15] Label: 2\n", printed);
            Assert.Contains("[26] Label: Rotate right\n[27] Label: 1\n", printed);
            Assert.Contains("[8] Label: Grips\n[9] Label: " + System.DateTime.Now.Year + ": 2\n", printed);
            Assert.StartsWith("== UserStatistics ==", LastScreen(printed));

            // logged out, the statistics open the login page
            printed = app.Run("menu", "tap 7", "wait 5000 Warnings (1)", "tap 5", "menu", "tap 8", "wait 500");
            Assert.StartsWith("== MyEvvodorLoginPage ==", LastScreen(printed));
        }

        private static async Task<string> Invite(JobApp app)
        {
            var organisation = await Send(app, HttpMethod.Post, "/admin/organisations", new { name = "Clinic Nord", city = "Wien", ownerName = "Dr. Berg" });
            var id = (string)organisation["id"];
            await Send(app, HttpMethod.Post, $"/admin/organisations/{id}/invitations", new { recipientEmail = Email, text = "Please share your data" });
            return id;
        }

        /// <summary>An access token for the account, null when the sign-in service refuses it.</summary>
        private static async Task<string> Token(JobApp app, string password)
        {
            using var http = new HttpClient();
            var response = await http.PostAsync(app.Server.BaseUrl + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = Email, ["password"] = password,
            }));
            return response.IsSuccessStatusCode ? (string)JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"] : null;
        }

        /// <summary>The user id (sub) the token carries.</summary>
        private static string UserId(string token)
        {
            var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return (string)JObject.Parse(Encoding.UTF8.GetString(System.Convert.FromBase64String(payload)))["sub"];
        }

        private static async Task<JArray> Get(JobApp app, string token, string path)
        {
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await http.GetAsync(app.Server.BaseUrl + path);
            return response.IsSuccessStatusCode ? JArray.Parse(await response.Content.ReadAsStringAsync()) : new JArray();
        }

        private static async Task<JObject> Send(JobApp app, HttpMethod method, string path, object body)
        {
            using var http = new HttpClient();
            var response = await http.SendAsync(new HttpRequestMessage(method, app.Server.BaseUrl + path)
            {
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"),
            });
            var text = await response.Content.ReadAsStringAsync();
            return text.StartsWith("{") ? JObject.Parse(text) : null;
        }
    }
}
