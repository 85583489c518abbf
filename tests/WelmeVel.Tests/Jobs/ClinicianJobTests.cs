using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BrivaNex.Enumerations;
using MELTAZA.LANLEBEX.Security;
using MELTAZA.LANLEBEX.Storage.Core;
using Prosthesis;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Tests.Droid;
using Xunit;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>
    /// Clinician (OT) mode. The unlock PIN refuses every PIN, so each job starts with a
    /// clinician already stored, the way the unlock flow stores one (LoginViewModel.ExecuteLogin).
    /// A script piped into the host needs that data folder: with WELMEVEL_DATA_DIR set,
    /// `dotnet test WelmeVel.sln --filter ClinicianJobTests.OtLogin` leaves a seeded copy there.
    /// </summary>
    [Collection("Android")]
    public class ClinicianJobTests
    {
        /// <summary>The EULA accepted and the clinician "clinician" / "Clinic#2024" stored.</summary>
        internal static async Task SeedClinician(JobApp app)
        {
            var settings = app.Get<ISettingsService>();
            settings.EulaAccepted = true;
            await settings.SaveChangesAsync();
            var salt = await app.Get<IDatabaseSecurityService>().GetSaltAsync();
            await app.Get<IUserManagementService>().CreateOrUpdateUserDataAsync(new LoginData
            {
                UserName = "clinician",
                Password = app.Get<IPlatformService>().Sha512StringHash("Clinic#2024", salt),
                Priority = UnlockPinResult.OTMode
            });
            var copyTo = Environment.GetEnvironmentVariable("WELMEVEL_DATA_DIR");
            if (!string.IsNullOrEmpty(copyTo))
                CopyFolder(app.DataDir, copyTo);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (var dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>The failed logins the prosthesis counts for its first user.</summary>
        private static int LoginAttempts(JobApp app) => app.Prosthesis.State.Memory[(int)TransparentMemoryStartAddress.UserMemory];

        private static bool MemoryHolds(JobApp app, string text) =>
            Encoding.ASCII.GetString(app.Prosthesis.State.Memory).Contains(text);

        [Fact]
        public async Task OtLogin()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            var printed = app.Run(JobApp.ScriptParts("clinician-1-ot-login.txt", "the right password")[0]);
            Assert.Contains("[4] Button: clinician", printed);
            Assert.Contains("The unlock PIN or password is not valid.", printed);
            Assert.Contains("Login failed", JobApp.LastScreen(printed));
            Assert.Equal(1, LoginAttempts(app));

            printed = app.Run(JobApp.ScriptParts("clinician-1-ot-login.txt", "the right password")[1]);
            Assert.Contains("Button: Clinician calibration", printed);
            Assert.Contains("Label: Clinician logout", printed);
            Assert.Equal(0, LoginAttempts(app));
            Assert.Contains("Button: Clinician mode", JobApp.LastScreen(printed));
            Assert.False(app.Get<IUserManagementService>().IsOtMode);
        }

        [Fact]
        public async Task OtLoginLocksOutAfterFiveWrongEntries()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            // an unlock PIN is refused and counts as a wrong password
            var wrong = Enumerable.Repeat(new[] { "tap 7", "wait 300" }, 4).SelectMany(x => x);
            var printed = app.Run(new[] { JobApp.ScriptParts("clinician-1-ot-login.txt", "menu")[0], "menu", "tap 7", "wait 5000 Warnings (1)", "type 3 clinician", "type 4 12345678", "tap 6", "wait 300" }
                .Concat(wrong).Concat(new[] { "back" }).ToArray());
            Assert.StartsWith("== CountdownTimerDialog ==", JobApp.LastScreen(printed));
            Assert.Equal(5, LoginAttempts(app));
            Assert.False(app.Get<IUserManagementService>().IsOtMode);
        }

        [Fact]
        public async Task OtCalibrationOverview()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            app.Prosthesis.State.TrainBasicSet();
            var printed = app.RunJob("clinician-2-ot-calibration-overview.txt");
            Assert.Contains("Label: Arm position", printed);
            Assert.Contains("[30] Button: 2", printed);
            Assert.Contains("Label: Record again", printed);
            Assert.Contains("[5] Button: icon U+E98D | 1", printed);
            Assert.Contains("Create final set (disabled)", printed);
            Assert.Contains("The test recording was successful.", printed);
            Assert.Contains("The final recording was successful.", printed);
            var last = JobApp.LastScreen(printed);
            Assert.Contains("[5] Button: icon U+E946 | 1", last);
            // all six sets are offered: the final set needs each of them
            Assert.Contains("[25] Button: icon U+E946 | 6", last);
            Assert.DoesNotContain("Not recorded yet", last);
            // the final set names its clinician on the prosthesis
            Assert.True(MemoryHolds(app, "clinician"));

            // a recording the prosthesis no longer holds: the final set fails and says so
            app.Prosthesis.State.Recordings.RemoveAt(0);
            Assert.Contains("Creating the final set failed.", JobApp.LastScreen(app.Run("tap 32", "wait 1000")));
        }

        [Fact]
        public async Task OtCalibrationOverviewSendsToLoginOnceLoggedOut()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            app.Prosthesis.State.TrainBasicSet();
            // the app's sleep logs the clinician out; the overview, shown again, asks for the login
            var printed = app.Run(JobApp.ScriptParts("clinician-2-ot-calibration-overview.txt", "the info dialog")[0], "sleep", "resume", "tap 8", "tap 4", "wait 300", "back", "wait 300");
            Assert.StartsWith("== Login ==", JobApp.LastScreen(printed));
            Assert.Contains("Label: Clinician login", JobApp.LastScreen(printed));
        }

        [Fact]
        public async Task OtCalibration()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            var printed = app.RunJob("clinician-3-ot-calibration.txt");
            var last = JobApp.LastScreen(printed);
            Assert.Contains("[6] Button: icon U+E946 | 1", last);
            Assert.Contains("[10] Button: icon U+E98D | 2", last);
            var recording = Assert.Single(app.Prosthesis.State.Recordings);
            Assert.Equal((0, (byte)HandPosition.Neutral, (byte)Issuer.OT), (recording.Position, recording.HandPosition, recording.Issuer));
        }

        [Fact]
        public async Task OtCalibrationRefusedWithNoRecordingLeft()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            var state = app.Prosthesis.State;
            // the prosthesis is full: user recordings beside the basic set
            for (var id = 7; id <= ProsthesisState.RECORDING_CAPACITY; id++)
                state.Recordings.Add(new ProsthesisState.StoredRecording { Id = id, Issuer = (byte)Issuer.User, StoredDate = DateTimeOffset.UtcNow, Classes = new[] { (byte)ClassId.OpenHand } });
            state.TrainBasicSet();
            var printed = app.Run(JobApp.ScriptParts("clinician-2-ot-calibration-overview.txt", "the info dialog")[0], "tap 8");
            Assert.Contains("Too many recordings.", JobApp.LastScreen(printed));
            Assert.Equal(ProsthesisState.RECORDING_CAPACITY, state.Recordings.Count);
        }

        [Fact]
        public async Task ClinicianSettings()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            var printed = app.RunJob("clinician-4-clinician-settings.txt");
            Assert.Contains("[6] Button: icon U+E946 | Right", printed);
            Assert.Contains("[10] Label: Terminal device\n[11] Label: MyoBock\n[12] Label: Rotator\n[13] Label: Active", printed);
            Assert.Contains("Label: The number of electrodes in the cuff", printed);
            Assert.Contains("Do you want to reset the configuration?", printed);
            var last = JobApp.LastScreen(printed);
            Assert.StartsWith("== Devices ==", last);
            Assert.DoesNotContain("MyoPlus", last);
            Assert.False(MemoryHolds(app, "MyoPlus1042"));
        }

        [Fact]
        public async Task ClinicianSettingsResetCancelledKeepsTheConfiguration()
        {
            using var app = await JobApp.StartAsync(SeedClinician);
            var printed = app.Run(JobApp.ScriptParts("clinician-4-clinician-settings.txt", "the electrodes info dialog")[0], "tap 14", "tap 4", "wait 300");
            Assert.StartsWith("== ClinicianSettingsPage ==", JobApp.LastScreen(printed));
            Assert.True(MemoryHolds(app, "MyoPlus1042"));
        }
    }
}
