using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using BrivaNex.Enumerations;
using WelmeVel.Core.ViewModels;
using Xunit;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>
    /// User calibration, training and movement quality, on a prosthesis its clinician has
    /// calibrated (basic set and classifier), paired by the scripts' first lines (training-0-pair.txt).
    /// </summary>
    [Collection("Android")]
    public class TrainingJobTests
    {
        private static readonly string[] Calibration = { "menu", "tap 4", "wait 500" };

        private static string Pairing => JobApp.Script("training-0-pair.txt");

        [Fact]
        public async Task CalibrationOverviewRecordsTheChosenMovementAndDeletesIt()
        {
            using var app = await JobApp.StartTrainedAsync();
            var printed = app.RunJob("training-1-calibration-overview.txt");

            Assert.Contains("== User Calibration ==", printed);
            Assert.Contains("Remaining recordings: 13", printed);
            Assert.Contains("[47] Item: ", printed);
            var screen = JobApp.LastScreen(printed);
            Assert.StartsWith("== Calibration ==", screen);
            Assert.Contains("Remaining recordings: 14", screen);
            Assert.Contains("icon U+E946 | Remember movement selection", screen);
            // the remembered selection is still chosen when the overview comes back
            Assert.Contains("[7] Switch: on", screen);
            Assert.Contains("[46] Button: Start recording\n", screen.Replace("\r", ""));
            Assert.DoesNotContain("Item:", screen);
            var state = app.Prosthesis.State;
            Assert.Equal(6, state.Recordings.Count);
            Assert.All(state.Recordings, r => Assert.Equal((byte)Issuer.OT, r.Issuer));
            Assert.Equal(1, state.Memory[(int)TransparentMemoryStartAddress.CustomInformation + 1] & 1);

            // The typed description is written when the keyboard's done key returns it.
            var overview = app.Get<UserCalibrationOverviewViewModel>();
            await ((AsyncCommand<int>)overview.DescriptionChangedCommand).ExecuteAsync(2);
            Assert.Contains("Open wide", Encoding.UTF8.GetString(state.Memory));
        }

        [Fact]
        public async Task CalibrationDoesNotStartWithoutAMovement()
        {
            using var app = await JobApp.StartTrainedAsync();
            var printed = app.Run(Pairing, string.Join("\n", Calibration), "tap 46");

            var screen = JobApp.LastScreen(printed);
            Assert.StartsWith("== Calibration ==", screen);
            Assert.Contains("[46] Button: Start recording (disabled)", screen);
            Assert.Equal(6, app.Prosthesis.State.Recordings.Count);
        }

        [Fact]
        public async Task PausedAndContinuedRecordingIsStoredAndTrained()
        {
            using var app = await JobApp.StartTrainedAsync();
            var printed = app.RunJob("training-2-calibration.txt");

            Assert.Contains("[8] Button: Continue recording", printed);
            Assert.Contains("[6] Label: Hand open", printed);
            // "Continue recording" in the cancel dialog returns to the running recording, not to Idle.
            var resumed = printed.Substring(printed.LastIndexOf("> tap 3"));
            Assert.Contains("[3] Button: Continue recording", printed);
            Assert.Contains("== User Calibration ==", resumed);
            Assert.Contains("[8] Button: Pause recording", resumed);
            var screen = JobApp.LastScreen(printed);
            Assert.StartsWith("== Calibration ==", screen);
            Assert.Contains("Remaining recordings: 13", screen);
            // The stored recording keeps its movement after the overview clears its selection.
            Assert.Contains("[47] Item: HandOpen.png | ", screen);
            Assert.Contains("[46] Button: Start recording (disabled)", screen);
            var state = app.Prosthesis.State;
            var recording = Assert.Single(state.Recordings, r => r.Issuer == (byte)Issuer.User);
            Assert.Equal(new[] { (byte)ClassId.OpenHand }, recording.Classes);
            Assert.True(state.StoredClasses.ContainsKey((byte)ClassId.OpenHand));
            Assert.Equal(7, state.Recordings.Count);
        }

        [Fact]
        public async Task AfterACalibrationALostConnectionReconnectsToTheTrainingPage()
        {
            using var app = await JobApp.StartTrainedAsync();
            app.RunJob("training-2-calibration.txt");
            app.Run("menu", "tap 3", "wait 1000");
            app.Prosthesis.Answering = false;
            Assert.StartsWith("== Reconnection ==", JobApp.LastScreen(app.Run("wait 4000", "wait 4000")));

            // The calibration page left earlier does not react to the driver coming back.
            app.Prosthesis.Answering = true;
            var screen = JobApp.LastScreen(app.Run("wait 15000 == Menü ==", "wait 1000"));
            Assert.StartsWith("== Menü ==", screen);
            Assert.Contains("[4] Button: Spider plot", screen);
        }

        [Fact]
        public async Task CancelledCalibrationStoresNothing()
        {
            using var app = await JobApp.StartTrainedAsync();
            // Start recording, then cancel it and confirm.
            var printed = app.Run(Pairing, string.Join("\n", Calibration), "tap 7", "tap 46", "tap 9", "wait 500", "tap 8", "tap 4", "wait 500");

            var screen = JobApp.LastScreen(printed);
            Assert.StartsWith("== Calibration ==", screen);
            Assert.DoesNotContain("Item:", screen);
            Assert.Equal(6, app.Prosthesis.State.Recordings.Count);
        }

        [Fact]
        public async Task TrainingShowsTheRecognisedMovementAndSendsTheSwitches()
        {
            // The wearer forms "Hand open", which is shown until its filter is switched off.
            using var app = await JobApp.StartTrainedAsync(null, "WELMEVEL_PROSTHESIS_MOVEMENT=OpenHand");
            var state = app.Prosthesis.State;
            var printed = app.RunJob("training-3-training.txt");

            Assert.Contains("[5] Image: HandOpen.png\n[6] Label: Hand open\n[7] ProgressBar: 0.78\n", printed);
            Assert.Contains("== WarningDialog ==", printed);
            var screen = JobApp.LastScreen(printed).Replace("\r", "");
            Assert.StartsWith("== Menü ==", screen);
            Assert.Contains("[5] Image: Unknown.png\n[6] Label: \n", screen);
            Assert.Contains("[12] Switch: off", screen);
            Assert.Contains((byte)ClassId.OpenHand, state.DeactivatedClasses);

            var training = app.Get<TrainingViewModel>();
            Assert.True(training.Signals.Distinct().Count() > 1);
            await ((AsyncCommand<bool>)training.ToggleMayMoveCommand).ExecuteAsync(true);
            Assert.All(state.MotionMapping, m => Assert.Equal((byte)MotionId.NoMovement, m));
            await ((AsyncCommand<bool>)training.ToggleStandardClassifierCommand).ExecuteAsync(false);
            Assert.True(state.IsStandardClassifierActive);
            Assert.True(training.UseStandardClassifier);
        }

        [Fact]
        public async Task TrainingFilterOfAnUntrainedMovementChangesNothing()
        {
            using var app = await JobApp.StartTrainedAsync();
            app.RunJob("training-0-pair.txt");
            var training = app.Get<TrainingViewModel>();

            await ((AsyncCommand<int>)training.SwitchMovementTemplateFilterCommand).ExecuteAsync((int)ClassId.TripodGrip);
            Assert.False(training.Movement3Visible);
            Assert.Empty(app.Prosthesis.State.DeactivatedClasses);
        }

        [Fact]
        public async Task MovementQualityRatesTrainedMovementsAndSharesTheFiles()
        {
            using var app = await JobApp.StartTrainedAsync();
            var printed = app.RunJob("training-4-movement-quality.txt");

            var screen = JobApp.LastScreen(printed);
            Assert.StartsWith("== Movement Quality ==", screen);
            Assert.Equal(4, screen.Split('\n').Count(l => l.Contains("] Item: ")));
            Assert.Contains("Hand open | ★★★★★", screen);
            Assert.Contains("Hand close | ★★★★☆", screen);
            var files = Directory.GetFiles(Path.Combine(app.DataDir, "cache"), "*.png").Select(Path.GetFileName).ToList();
            Assert.Equal(6, files.Count);
            Assert.Contains(files, f => f.StartsWith("quality_summary_"));
            Assert.Contains(files, f => f.StartsWith("full_"));
            Assert.Contains(files, f => f.StartsWith("Hand open_"));
        }

        [Fact]
        public async Task MovementQualityIsNotOfferedWithoutATrainedClassifier()
        {
            using var app = await JobApp.StartAsync();
            var printed = app.Run(Pairing, "type 3 MyHand", "tap 5", "tap 11", "wait 1000", "tap 2", "wait 1000", "menu");

            var screen = JobApp.LastScreen(printed);
            Assert.StartsWith("== Menu ==", screen);
            Assert.Contains("Manual control", screen);
            Assert.DoesNotContain("Movement quality", screen);
            Assert.DoesNotContain("Calibration", screen);
        }
    }
}
