using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Vienna.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using Xunit;
using static WelmeVel.Tests.Jobs.JobApp;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>Issue 11: first run, pairing a prosthesis, connection and reconnection (scripts in tests/jobs).</summary>
    [Collection("Android")]
    public class Issue11Tests
    {
        [Fact]
        public async Task Job1FreshStartShowsTheEulaAndTheMenuOpensItsPages()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("11-1-start-up.txt");
            Assert.StartsWith("== AcceptEulaPage ==", printed);
            Assert.Contains("== Menu ==\n[1] Image: logo.png\n[2] Label: Device\n[3] Button: Manage devices\n[4] Label: General", printed);
            Assert.StartsWith("== Imprint/Info ==", LastScreen(printed));
        }

        [Fact]
        public async Task Job2AcceptingTheEulaAndACountryIsStoredAndARestartGoesToTheDevices()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("11-2-accept-eula.txt");
            Assert.Contains("[9] Button: Accept (disabled)", printed);
            Assert.Contains("[3] Item: Germany", printed);
            Assert.Contains("== MyEvvodorReminderDialog ==", printed);
            Assert.Contains("Label: myEvvodor", LastScreen(printed));
            var settings = app.Get<ISettingsService>();
            Assert.Equal((true, "DE", true), (settings.EulaAccepted, settings.SelectedCountryCode?.ToUpperInvariant(), settings.MyEvvodorFeaturesActive));

            await app.RestartAsync();
            Assert.StartsWith("== Devices ==", app.Run());
        }

        [Fact]
        public async Task Job2AcceptBeforeTheTickAndACountryWithoutMyEvvodor()
        {
            using var app = await StartAsync();
            var printed = app.Run("tap 9", "tap 8", "tap 9", "type 2 japan", "tap 3", "tap 4", "wait 1000", "menu");
            Assert.Contains("> tap 9\n== AcceptEulaPage ==", printed);
            Assert.DoesNotContain("myEvvodor", printed);
            Assert.False(app.Get<ISettingsService>().MyEvvodorFeaturesActive);
        }

        [Fact]
        public async Task Job4TheScanShowsTheProsthesisAndChoosingItOpensThePinPage()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("11-4-scan.txt");
            Assert.Contains("[6] Item: icon U+E98D | MyoPlus 1042", printed);
            Assert.StartsWith("== EnterPinCodePage ==", LastScreen(printed));
        }

        [Fact]
        public async Task Job5TheRightPinPairsAndStoresTheDeviceAfterAnEmptyAndAWrongPin()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("11-5-pair-with-pin.txt");
            Assert.Contains("[6] Button: Connect to table-top prosthesis (disabled)\n> type 5 1111", printed);
            Assert.Contains("[7] Label: The PIN is not valid.", printed);
            Assert.StartsWith("== ProsthesisConfigurationPage ==", LastScreen(printed));
            var device = app.Get<IMyonicDeviceService>();
            Assert.Equal((app.Address, true, true), (device.SelectedDevice.BluetoothAddress, device.SelectedDevice.Token != null, device.AppIsOnlineAndDriverIsInitialized));
        }

        [Fact]
        public async Task Job6ConfigurationIsWrittenToTheProsthesisAndJob8ARestartConnectsByItself()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("11-6-configure.txt");
            Assert.Contains("== InfoDialog ==", printed);
            Assert.StartsWith("== Menü ==", LastScreen(printed));
            Assert.Contains("MyHand", System.Text.Encoding.ASCII.GetString(app.Prosthesis.State.Memory));

            await app.RestartAsync();
            printed = app.RunJob("11-8-restart.txt");
            Assert.StartsWith("== Menü ==", LastScreen(printed));
            Assert.True(app.Get<IMyonicDeviceService>().AppIsOnlineAndDriverIsInitialized);
        }
    }
}
