using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using BrivaNex.Enumerations;
using MELTAZA.LANLEBEX.Core.Services;
using Prosthesis;
using WelmeVel.Core.ViewModels;
using WelmeVel.Tests.Droid;
using Xunit;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>Manual control, settings, information pages, tutorial and test pages.</summary>
    [Collection("Android")]
    public class MenuPagesJobTests
    {
        /// <summary>
        /// Runs a job script; at a line "# open KEY" the page is opened by its navigation key, for
        /// pages no menu entry leads to.
        /// </summary>
        private static async Task<string> RunJobAsync(JobApp app, string fileName)
        {
            var script = JobApp.Script(fileName);
            var open = Regex.Match(script, @"^# open (\S+)", RegexOptions.Multiline);
            if (!open.Success)
                return app.Run(script);
            var printed = app.Run(script.Substring(0, open.Index));
            await await JobApp.OnUi(() => app.Get<IOBNavigationService>().NavigateTo(open.Groups[1].Value));
            return printed + app.Run(script.Substring(open.Index));
        }

        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(30);
        }

        private static uint Count(ProsthesisState state, MotionId motion) => state.ActivityCounters[(int)motion - 1];

        private static string Name(ProsthesisState state) =>
            Encoding.UTF8.GetString(state.Memory, (int)TransparentMemoryStartAddress.ProthesisName, (int)TransparentMemoryPartitionSize.ProsthesisName).Trim('\0', ' ');

        [Fact]
        public async Task ManualControlMovesTheHandAndStopsItOnLeaving()
        {
            using var app = await JobApp.StartTrainedAsync();
            var state = app.Prosthesis.State;
            var printed = await RunJobAsync(app, "menu-1-manual-control.txt");

            Assert.StartsWith("== ManualControl ==", JobApp.LastScreen(printed));
            Assert.Contains("Manual control moves the prosthesis without muscle signals.", printed);
            // right hand: rotation up is palm down (rotate left)
            foreach (var motion in new[] { MotionId.OpenHand, MotionId.PowerGrip, MotionId.RotateLeft, MotionId.RotateRight })
                Assert.Equal(1u, Count(state, motion));
            Assert.Equal(0, state.CurrentMotion);

            // The grips a bebionic hand adds to the page.
            var manual = app.Get<ManualControlViewModel>();
            await JobApp.OnUi(() =>
            {
                manual.ManualTripodGripMoveCommand.Execute(null);
                manual.ManualActiveIndexMoveCommand.Execute(null);
                manual.ManualPrecisionOpenMoveCommand.Execute(null);
                manual.ManualPrecisionCloseMoveCommand.Execute(null);
            });
            await Until(() => Count(state, MotionId.PrecisionClose) == 1);
            foreach (var motion in new[] { MotionId.TripodGrip, MotionId.ActiveIndex, MotionId.PrecisionOpen, MotionId.PrecisionClose })
                Assert.Equal(1u, Count(state, motion));
        }

        [Fact]
        public async Task SettingsAreSentToTheProsthesisAndReadBack()
        {
            // a bebionic hand, whose direct-control and glove-mode switches the page adds
            using var app = await JobApp.StartTrainedAsync(ClinicianJobTests.SeedClinician, "WELMEVEL_PROSTHESIS_HAND=bebionic");
            var state = app.Prosthesis.State;
            var script = JobApp.ScriptParts("menu-2-settings.txt", "the bebionic", "log in", "reset", "reset to factory");
            var printed = app.Run(script[0]);

            var last = JobApp.LastScreen(printed);
            Assert.Contains("Entry(Device): MyHand01", last);
            Assert.Contains("Slider: 50", last);
            Assert.Contains("Slider: 70", last);
            Assert.Equal(new byte[] { 16, 22 }, state.Speeds);
            Assert.Equal("MyHand01", Name(state));

            printed = app.Run(script[1]);
            Assert.Contains("Settings for the control of a bebionic hand.", printed);
            Assert.True(state.GloveGrip);
            Assert.True(state.OpenOpenMode);

            // the clinician's settings
            var voting = state.MajorityVoting;
            app.Run(script[2]);
            Assert.NotEqual(voting, state.MajorityVoting);
            Assert.Equal(40, state.NoiseThreshold);
            Assert.Equal(25, state.NoMoveThreshold);
            Assert.False(state.IsBluetoothEnabled);

            // the resets: the user's recordings go with the clinician's sets
            state.Recordings.Add(new ProsthesisState.StoredRecording { Id = 20, Issuer = (byte)Issuer.User, StoredDate = DateTimeOffset.UtcNow, Classes = new byte[] { 2 } });
            printed = app.Run(script[3]);
            Assert.Contains("The sliders have been reset.", printed);
            Assert.Contains("The clinician's sets have been restored.", JobApp.LastScreen(printed));
            Assert.Equal(60, state.NoiseThreshold);
            Assert.Equal(15, state.NoMoveThreshold);
            Assert.Equal(new byte[] { 32, 32 }, state.Speeds);
            Assert.DoesNotContain(state.Recordings, x => x.Issuer == (byte)Issuer.User);
            Assert.Equal(6, state.Recordings.Count);

            // the factory reset: the settings as delivered
            Assert.Contains("The factory settings have been restored.", JobApp.LastScreen(app.Run(script[4])));
            Assert.Equal((true, false, false), (state.IsBluetoothEnabled, state.GloveGrip, state.OpenOpenMode));
            Assert.Empty(state.Recordings);
        }

        [Fact]
        public async Task SettingsKeepAnInvalidNameOffTheProsthesisAndFactoryResetNeedsTheClinician()
        {
            using var app = await JobApp.StartTrainedAsync(ClinicianJobTests.SeedClinician);
            app.Run(JobApp.ScriptParts("menu-2-settings.txt", "the bebionic")[0]);
            var printed = app.Run("type 2 My Hand", "menu", "tap 3", "wait 500", "menu", "tap 6");

            Assert.Contains("Reset to factory settings (disabled)", JobApp.LastScreen(printed));
            Assert.Equal("MyHand01", Name(app.Prosthesis.State));

            // a name over twenty characters is kept off as well
            app.Run("type 2 MyHand0123456789ABCDEF", "menu", "tap 3", "wait 500");
            Assert.Equal("MyHand01", Name(app.Prosthesis.State));
        }

        [Fact]
        public async Task ImprintShowsTheDeviceAndOpensDocumentsAndLicences()
        {
            using var app = await JobApp.StartTrainedAsync();
            var started = ActivityThread.StartedActivities.Count;
            var printed = await RunJobAsync(app, "menu-3-imprint.txt");

            var last = JobApp.LastScreen(printed);
            Assert.StartsWith("== Imprint/Info ==", last);
            Assert.Contains("SN: 1042", last);
            Assert.Contains("Firmware: 350-1.0, 2.1.0", last);
            Assert.Contains("Firmware terminal device: 65, 1.0", last);
            Assert.Contains("App: 1.1.67", last);
            Assert.Contains("== OpenSourceLicensesPage ==", printed);
            var documents = ActivityThread.StartedActivities.Skip(started).Select(x => x.Data.ToString()).ToList();
            Assert.Equal(3, documents.Count);
            Assert.EndsWith("T_MyoPlus_App-en-2023-04-03.pdf", documents[0]);
            Assert.EndsWith("PN_MyoPlus_App-en-2023-04-03.pdf", documents[1]);
            Assert.EndsWith("How_to_Myo_Plus-en-2023-03-15.pdf", documents[2]);
        }

        [Fact]
        public async Task TutorialConnectsTheDemoHand()
        {
            using var app = await JobApp.StartTrainedAsync(ClinicianJobTests.SeedClinician, "WELMEVEL_PROSTHESIS_HAND=none");
            var printed = await RunJobAsync(app, "menu-4-tutorial.txt");

            Assert.Contains("Connecting the hand", printed);
            Assert.Matches(@"Label: \d+ seconds", printed);
            // the app re-initialises with the hand within the countdown, then shows the training page
            for (var i = 0; i < 20 && !JobApp.LastScreen(printed).Contains("Button: Spider plot"); i++)
                printed = app.Run("wait 500");
            Assert.Contains("Button: Spider plot", JobApp.LastScreen(printed));
            Assert.True(app.Prosthesis.State.IsDigitalHandAttached);
        }

        [Fact]
        public async Task TutorialSkipCloseAndTheLinkOutsideClinicianMode()
        {
            using var app = await JobApp.StartTrainedAsync(ClinicianJobTests.SeedClinician, "WELMEVEL_PROSTHESIS_HAND=none");
            app.Run(JobApp.ScriptParts("menu-4-tutorial.txt", "log in")[0]);
            var navigation = app.Get<IOBNavigationService>();

            // skip leads to the connect page, whose cross closes it to the training page
            // (the bar with the missing hand's warning shows first)
            await await JobApp.OnUi(() => navigation.NavigateTo("TutorialDemoProsthesis"));
            var printed = app.Run("wait 5000 Warnings (1)", "tap 8", "wait 5000 Warnings (1)");
            Assert.StartsWith("== GenericTutorialConnectPage ==", JobApp.LastScreen(printed));
            printed = app.Run("tap 3");
            Assert.Contains("Button: Spider plot", JobApp.LastScreen(printed));

            // outside clinician mode the configuration link leads to the clinician login
            await await JobApp.OnUi(() => navigation.NavigateTo("TutorialDemoProsthesis"));
            printed = app.Run("wait 5000 Warnings (1)", "tap 9", "tap 7", "wait 500");
            Assert.StartsWith("== Login ==", JobApp.LastScreen(printed));
            Assert.False(app.Prosthesis.State.IsDigitalHandAttached);
        }

        [Fact]
        public async Task TestInterfaceSwitchesTheTestModeAndShowsTheAnswer()
        {
            using var app = await JobApp.StartTrainedAsync();
            var printed = await RunJobAsync(app, "menu-5-test-interface.txt");

            Assert.Contains("Enable test mode: Success", printed);
            Assert.Contains("Item: CP number | 350", printed);
            Assert.Contains("TR mode: Success", JobApp.LastScreen(printed));
            Assert.False(app.Prosthesis.State.IsTestInterfaceEnabled);
            Assert.Equal((byte)ProsthesisControlMode.TransradialMode, app.Prosthesis.State.ControlMode);

            // the data test page shows what its view declares
            await await JobApp.OnUi(() => app.Get<IOBNavigationService>().NavigateTo("DataTestPage"));
            Assert.Contains("Label: Hello, world!", app.Run());
            await await JobApp.OnUi(() => app.Get<IOBNavigationService>().NavigateTo("TestInterfacePage"));

            // A prosthesis that does not answer: the page claims no success (on a slow run the
            // lost connection may already show the reconnection page).
            app.Prosthesis.Answering = false;
            printed = app.Run("tap 4", "wait 1000");
            Assert.DoesNotContain("Enable test mode: Success", JobApp.LastScreen(printed));
            Assert.False(app.Prosthesis.State.IsTestInterfaceEnabled);
        }

        [Fact]
        public async Task MenuPagesThatNeedALoginLeadToIt()
        {
            using var app = await JobApp.StartTrainedAsync();
            var printed = await RunJobAsync(app, "menu-6-login-pages.txt");

            Assert.Equal(2, Regex.Matches(printed, @"> tap 1[01]\n== MyEvvodorLoginPage ==").Count);
            var last = JobApp.LastScreen(printed);
            Assert.StartsWith("== Login ==", last);
            Assert.Contains("Login failed", last);
        }
    }
}
