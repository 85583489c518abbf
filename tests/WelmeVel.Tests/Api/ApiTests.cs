using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ApiServer;
using MELTAZA.LANLEBEX.Storage.Core;
using OBApiClients.ConsentService;
using OBApiClients.ConsentService.Dtos;
using OBApiClients.ConsentService.Enums;
using OBApiClients.Core;
using SQLite;
using WelmeVel.Api;
using WelmeVel.Api.ActivityDataService;
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.DeviceDataModels;
using WelmeVel.Api.DeviceDataService;
using WelmeVel.Api.Persistence;
using WelmeVel.Api.RestService;
using WelmeVel.Api.Utility;
using Xunit;

namespace WelmeVel.Tests.Api
{
    /// <summary>
    /// The API clients as the app builds them, pointed at the backend stand-in by WELMEVEL_API_URL.
    /// </summary>
    [Collection("Database")]
    public class ApiTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "welmevel-api-" + Guid.NewGuid().ToString("N"));
        private readonly RestClientFactory factory = new RestClientFactory();
        private BackendServer server;
        private IPersistenceService persistence;
        private AuthenticationService auth;

        private sealed class FolderConnection : BaseDatabaseConnection
        {
            private readonly string folder;

            public FolderConnection(string folder) => this.folder = folder;

            protected override string ComposePathInternal(string databaseName) => Path.Combine(folder, databaseName + ".db3");
        }

        public ApiTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            server?.Dispose();
            SQLiteAsyncConnection.ResetPool();
            Directory.Delete(folder, true);
        }

        private void Connect(int tokenSeconds = 3600)
        {
            server = BackendServer.Start(tokenSeconds: tokenSeconds);
            Environment.SetEnvironmentVariable("WELMEVEL_API_URL", server.BaseUrl);
            var storage = new OBStorageService(new OBDatabaseService(new FolderConnection(folder)));
            storage.Initialize().Wait();
            persistence = new PersistenceService(storage);
            persistence.InitializeAsync().Wait();
            auth = new AuthenticationService(factory, persistence, new AuthenticationConfig());
        }

        private async Task<string> SignUpAndLogin(int tokenSeconds = 3600)
        {
            Connect(tokenSeconds);
            Assert.Equal(RegisterResult.Success, await auth.Register("anna@example.org", "secret1", "Anna", "Berg", "en", "de", "tests", new List<AcceptedAgreementDocument>()));
            Assert.Equal(LoginResult.Success, await auth.Login("anna@example.org", "secret1"));
            await auth.SaveToken("anna@example.org");
            return await auth.GetCurrentUserId();
        }

        [Fact]
        public async Task LoginThenRefreshAfterExpiry()
        {
            var userId = await SignUpAndLogin(tokenSeconds: 2);
            Assert.True(Guid.TryParse(userId, out _));
            var stored = await persistence.LoadAsync("AuthToken");

            await Task.Delay(2500);

            // The expired token is swapped through the refresh grant, so the server accepts the call.
            Assert.Empty(await auth.GetInvitationsAsync());
            Assert.NotEqual(stored, await persistence.LoadAsync("AuthToken"));
            Assert.Equal(userId, await auth.GetCurrentUserId());
            Assert.True(await auth.CheckIsLoggedIn());
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            var userId = await SignUpAndLogin();

            var error = await Assert.ThrowsAsync<IdentityException>(() => auth.Login("anna@example.org", "wrong"));
            Assert.Equal("invalid_grant", error.Error.Error);

            var deleteError = await Assert.ThrowsAsync<AspException>(async () => await auth.Delete(userId, "wrong", await auth.GetAccessToken()));
            Assert.Equal(HttpStatusCode.BadRequest, deleteError.StatusCode);
            Assert.True(await auth.Delete(userId, "secret1", await auth.GetAccessToken()));
            await Assert.ThrowsAsync<IdentityException>(() => auth.Login("anna@example.org", "secret1"));
        }

        [Fact]
        public async Task RegisterTwiceWithOneEmail()
        {
            Connect();
            Assert.Equal(RegisterResult.Success, await auth.Register("ben@example.org", "secret1", "Ben", "Cole", "en", "de", "tests", new List<AcceptedAgreementDocument>()));
            Assert.Equal(RegisterResult.EmailAlreadyInUse, await auth.Register("Ben@Example.org", "other12", "Ben", "Cole", "en", "de", "tests", new List<AcceptedAgreementDocument>()));
        }

        [Fact]
        public async Task InvitationAcceptedThenPatientRemoved()
        {
            var userId = await SignUpAndLogin();
            // The organisation invites through its own client (the stand-in's admin route).
            var admin = new HttpClient { BaseAddress = new Uri(server.BaseUrl) };
            var organisation = await (await admin.PostAsJsonAsync("/admin/organisations", new { Name = "Clinic North" })).Content.ReadFromJsonAsync<OrganisationDto>();
            (await admin.PostAsJsonAsync($"/admin/organisations/{organisation.Id}/invitations", new { RecipientEmail = "anna@example.org", Text = "Share your data" })).EnsureSuccessStatusCode();

            var invitation = (await auth.GetInvitationsAsync()).Single();
            Assert.Equal("Clinic North", invitation.Organisation.Name);
            invitation.InvitationState = InvitationState.Accepted;
            Assert.True(await auth.UpdateInvitationAsync(userId, invitation));

            Assert.Empty(await auth.GetInvitationsAsync());
            Assert.Equal(organisation.Id, (await auth.GetAssignedOrganisationsAsync()).Single().Id);
            Assert.True(await auth.RemovePatientFromOrganisationsAsync(organisation.Id.ToString(), userId));
            Assert.Empty(await auth.GetAssignedOrganisationsAsync());
        }

        [Fact]
        public async Task ConsentPendingThenAccepted()
        {
            var userId = await SignUpAndLogin();
            var consents = new ConsentApiClient(new HttpClient { BaseAddress = new Uri(ApiOrigin.Apply("https://consent-api.example")) },
                new StaticApiKeyProvider(string.Empty), new MyonicTokenProvider(auth));

            var pending = (await consents.GetAgreementContentsForUserAsync(userId, "en", "T_MYOB,CA_MYO_PLUS")).Content;
            Assert.Equal(new[] { "T_MYOB", "CA_MYO_PLUS" }, pending.Select(c => c.AgreementDocumentId));
            var consent = pending[1];

            var agreement = new AgreementDto
            {
                AgreementDocumentId = consent.AgreementDocumentId, UserId = Guid.Parse(userId), AgreementDocumentContentId = consent.Id,
                AgreementDocumentVersionId = consent.AgreementDocumentVersionId, AgreementDocumentContentLanguage = consent.Language, Status = AgreementStatus.Active,
            };
            Assert.True((await consents.AddOrUpdateAgreementAsync(userId, agreement)).IsSuccessStatusCode);

            Assert.Empty((await consents.GetAgreementContentsForUserAsync(userId, "en", "CA_MYO_PLUS")).Content);
            Assert.Equal(new[] { "T_MYOB" }, (await consents.GetAgreementContentsForUserAsync(userId, "en", "T_MYOB,CA_MYO_PLUS")).Content.Select(c => c.AgreementDocumentId));
            Assert.Equal(AgreementStatus.Active, (await consents.GetAgreementsAsync(userId, "CA_MYO_PLUS")).Content.Single().Status);

            // The download link is served below the consent host.
            var link = ApiOrigin.Apply("https://consents.service.example") + consents.GetAgreementDocumentContentBlobDownloadLinkAsync(consent.AgreementDocumentId, consent.AgreementDocumentVersionId.ToString(), consent.Language);
            Assert.Contains(consent.Title, await new HttpClient().GetStringAsync(link));
        }

        [Fact]
        public async Task UploadShowsInActivityTotals()
        {
            var userId = await SignUpAndLogin();
            var upload = new DeviceDataService(auth, new DeviceDataServiceConfig(), factory);
            var activity = new ActivityDataService(auth, new ActivityDataServiceConfig(), factory);

            DeviceDataModel Log(uint grips, uint rotations) => new DeviceDataModel
            {
                Id = Guid.NewGuid(), UserId = userId, DeviceIdMaster = "MyoPlus", SerialNumberMaster = "0042", DeviceId = "MyoPlus_0042",
                CreationDate = DateTime.UtcNow, ActivityCounter = new Dictionary<string, uint> { { "PowerGrip", grips }, { "RotateLeft", rotations } },
            };
            var first = Log(5, 2);
            Assert.True(await upload.CreateDeviceDataAsync(first));
            Assert.True(await upload.CreateDeviceDataAsync(first));
            Assert.True(await upload.CreateDeviceDataAsync(Log(3, 0)));

            var today = DateTime.UtcNow.Date;
            var daily = (await activity.GetActivityDataAsync(userId, "MyoPlus_0042", today.AddDays(-1), today.AddDays(1), "Daily"))[0];
            Assert.Equal(3, daily.DailyCounter.Count);
            Assert.Equal(8, daily.DailyCounter.Sum(d => d.ActivityCounter.GetValueOrDefault("lastPowerGrip")));
            Assert.Equal(2, daily.DailyCounter.Sum(d => d.ActivityCounter.GetValueOrDefault("lastRotateLeft")));
            Assert.NotNull(daily.FirstUploadDate);

            var yearly = (await activity.GetActivityDataAsync(userId, "MyoPlus_0042", today.AddDays(-1), today, "Yearly"))[0];
            Assert.Equal(8, yearly.YearlyCounter.Sum(y => y.ActivityCounter.GetValueOrDefault("lastPowerGrip")));
        }
    }
}
