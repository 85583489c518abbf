using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using MELTAZA.LANLEBEX.Security;
using MELTAZA.LANLEBEX.Storage.Core;
using OBApiClients.ConsentService;
using OBApiClients.ConsentService.Enums;
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xunit;
using static WelmeVel.Tests.WelmeVelCore.CoreApp;

namespace WelmeVel.Tests.WelmeVelCore
{
    /// <summary>
    /// Runs alone: the container, the Forms application and the Bluetooth radio are process-wide.
    /// </summary>
    [CollectionDefinition("WelmeVelCore", DisableParallelization = true)]
    public class WelmeVelCoreCollection
    {
    }

    /// <summary>
    /// The core services as the container of the app builds them, against the simulated
    /// prosthesis and the backend stand-in.
    /// </summary>
    [Collection("WelmeVelCore")]
    public class CoreServicesTests
    {
        [Fact]
        public async Task SettingsAreStoredAndReadBack()
        {
            using (await StartAsync())
            {
                var settings = Get<ISettingsService>();
                settings.SelectedCountryCode = "de";
                settings.EulaAccepted = true;
                settings.MyEvvodorReminderCounter = 3;
                await settings.SaveChangesAsync();

                var readBack = SimpleIoc.Default.GetInstanceWithoutCaching<ISettingsService>();
                await readBack.LoadSettingsAsync();
                Assert.Equal(("de", true, 3, 3), (readBack.SelectedCountryCode, readBack.EulaAccepted, readBack.MyEvvodorReminderCounter, readBack.MyEvvodorReminderDays));
            }
        }

        [Fact]
        public async Task AStoredClinicianLogsInAndWrongPasswordsCountOnTheProsthesisUntilLocked()
        {
            using (var app = await StartAsync())
            {
                var deviceService = await app.ConnectProsthesisAsync();
                var userManagement = Get<IUserManagementService>();
                var securityUsers = Get<ISecurityUserLoginManagementService>();
                var salt = await Get<IDatabaseSecurityService>().GetSaltAsync();
                string Hash(string password) => Get<IPlatformService>().Sha512StringHash(password, salt);

                // No unlock PIN opens clinician mode; it is reached from a clinician already stored.
                Assert.False(userManagement.CheckUnlockPin("clinician", "123456"));
                await userManagement.CreateOrUpdateUserDataAsync(new LoginData { UserName = "clinician", Password = Hash("Secret#42"), Priority = UnlockPinResult.OTMode });

                Assert.Equal(UserLoginState.LoggedInTr, await userManagement.Login(new LoginData { UserName = "clinician", Password = Hash("Secret#42") }));
                Assert.True(userManagement.IsOtMode);
                Assert.Equal("clinician", userManagement.CurrentUserName);
                userManagement.Logout();

                Assert.Equal(UserLoginState.Failed, await userManagement.Login(new LoginData { UserName = "clinician", Password = Hash("wrong") }));
                Assert.False(userManagement.IsOtMode);
                var allowed = new List<bool>();
                for (var i = 0; i < 5; i++)
                {
                    allowed.Add(await securityUsers.IncreaseUserCounter("clinician"));
                }

                // The counter is read back from the prosthesis: the fifth failure locks the user.
                Assert.Equal(new[] { true, true, true, true, false }, allowed);
                var userLogin = deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.UserLogin;
                Assert.True((await userLogin.ReadAsync()).IsSuccess);
                Assert.Equal(5, userLogin.GetUserByUserName("clinician").LoginAttemts);
            }
        }

        [Fact]
        public async Task TheCalibrationServiceRecordsAndStoresARecordingOnTheProsthesis()
        {
            using (var app = await StartAsync())
            {
                var deviceService = await app.ConnectProsthesisAsync();
                var calibration = Get<ICalibrationService>();
                calibration.PreparationTime = 1;
                var recording = new Recording(HandPosition.Dummy, new List<ClassId> { ClassId.OpenHand }, 0, Issuer.User);

                Assert.True((await calibration.StartCalibrationAsync(recording)).IsSuccess);
                await Task.Delay(TimeSpan.FromMilliseconds(100 * (calibration.PreparationTime + calibration.RecordingTime) + 500));
                var stored = await calibration.StoreCalibrationAsync(recording);

                Assert.True(stored.IsSuccess);
                Assert.True(recording.Id > 0);
                var master = deviceService.Driver.Prosthesis.MyoPlusMaster;
                Assert.True((await master.ReadRecordingsAsync()).IsSuccess);
                var listed = Assert.Single(master.UserSet.Recordings);
                Assert.Equal((recording.Id, Issuer.User, ClassId.OpenHand), (listed.Id, listed.Issuer, listed.MovementPatternIds.Single()));
            }
        }

        /// <summary>An account that accepted the terms of use when it was created, logged in.</summary>
        private static async Task<IAuthService> LoggedInAsync()
        {
            var auth = Get<IAuthService>();
            var terms = (await Get<IConsentApiClient>().GetAgreementDocumentContentAsync("T_MYOB", "current", "en", false)).Content;
            var accepted = new List<AcceptedAgreementDocument>
            {
                new AcceptedAgreementDocument { AgreementDocumentContentId = terms.Id, AgreementDocumentId = terms.AgreementDocumentId, AgreementDocumentVersionId = terms.AgreementDocumentVersionId }
            };
            Assert.Equal(RegisterResult.Success, await auth.Register("eva@example.org", "Secret#42", "Eva", "Lind", "en", "de", "tests", accepted));
            Assert.Equal(LoginResult.Success, await auth.Login("eva@example.org", "Secret#42"));
            await auth.SaveToken("eva@example.org");
            return auth;
        }

        [Fact]
        public async Task OnlyPendingConsentsAreAskedForAndAnAcceptedOneIsStored()
        {
            using (await StartAsync())
            {
                var auth = await LoggedInAsync();
                var consentClient = Get<IConsentApiClient>();
                var background = Get<IBackgroundService>();

                var check = background.CheckAgreementsAsync();
                var dialog = await WaitForDialogAsync(d => d.BindingContext is ConsentLayoutViewModel);
                Assert.Equal("CA_MYO_PLUS", ((ConsentLayoutViewModel)dialog.BindingContext).DocumentId);
                ((IOBDialog)dialog).OnDialogResultAvailable(DialogResult.Success);
                await check.WaitAsync(TimeSpan.FromSeconds(10));

                var agreement = Assert.Single((await consentClient.GetAgreementsAsync(await auth.GetCurrentUserId(), "CA_MYO_PLUS")).Content);
                Assert.Equal(AgreementStatus.Active, agreement.Status);
                await background.CheckAgreementsAsync().WaitAsync(TimeSpan.FromSeconds(10));
                Assert.DoesNotContain(OpenDialogs, d => d.BindingContext is ConsentLayoutViewModel);
            }
        }

        [Fact]
        public async Task DecliningARequiredConsentAsksFirstAndDisconnectingLogsOut()
        {
            using (await StartAsync())
            {
                var auth = await LoggedInAsync();

                var check = Get<IBackgroundService>().CheckAgreementsAsync();
                ((IOBDialog)await WaitForDialogAsync(d => d.BindingContext is ConsentLayoutViewModel)).OnDialogResultAvailable(DialogResult.Declined);
                var warning = await WaitForDialogAsync(d => d.BindingContext is GenericInfoDialogViewModel);
                ((IOBDialog)warning).OnDialogResultAvailable(DialogResult.Cancel);
                ((IOBDialog)await WaitForDialogAsync(d => d is WelmeVel.Dialogs.InfoDialog)).OnDialogResultAvailable(DialogResult.Ok);
                await check.WaitAsync(TimeSpan.FromSeconds(10));

                Assert.False(await auth.CheckIsLoggedIn());
            }
        }

        private static async Task<View> WaitForDialogAsync(Func<View, bool> which)
        {
            for (var i = 0; i < 200; i++)
            {
                var dialogs = OpenDialogs.Where(which).ToList();
                if (dialogs.Any())
                {
                    return Assert.Single(dialogs);
                }

                await Task.Delay(50);
            }

            throw new TimeoutException("No such dialog was shown.");
        }
    }
}
