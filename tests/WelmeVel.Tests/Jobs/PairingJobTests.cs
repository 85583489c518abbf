using System.Threading.Tasks;
using Android.Bluetooth;
using Vienna.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using Xunit;
using static WelmeVel.Tests.Jobs.JobApp;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>First run, pairing a prosthesis, connection and reconnection (scripts in tests/jobs).</summary>
    [Collection("Android")]
    public class PairingJobTests
    {
        [Fact]
        public async Task Job1FreshStartShowsTheEulaAndTheMenuOpensItsPages()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("pairing-1-start-up.txt");
            Assert.StartsWith("== AcceptEulaPage ==", printed);
            Assert.Contains("== Menu ==\n[1] Image: logo.png\n[2] Label: Device\n[3] Button: Manage devices\n[4] Label: General", printed);
            Assert.StartsWith("== Imprint/Info ==", LastScreen(printed));
        }

        [Fact]
        public async Task Job2AcceptingTheEulaAndACountryIsStoredAndARestartGoesToTheDevices()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("pairing-2-accept-eula.txt");
            Assert.Contains("[9] Button: Accept (disabled)", printed);
            Assert.Contains("[3] Item: Germany", printed);
            Assert.Contains("== MyEvvodorReminderDialog ==", printed);
            Assert.Contains("[6] Button: Go to Myo Plus\n> tap 6\n== Devices ==", printed);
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
        public async Task Job3TheDevicesPageSwitchesBluetoothOnListsThePairedProsthesisAndDeletesItOnlyWhenConfirmed()
        {
            using var app = await StartAsync();
            BluetoothAdapter.DefaultAdapter.Disable();
            var script = ScriptParts("pairing-3-devices.txt", "a new search", "delete removes");
            var printed = app.Run(script[0]);
            Assert.Contains("[5] Button: Turn Bluetooth on\n> tap 4\n== Devices ==", printed);
            Assert.Contains("[4] Item: icon U+E946 | MyHand | SN1042 | Connected | icon U+E980\n[5] Button: icon U+E980", printed);
            Assert.Contains("[3] Button: Cancel\n[4] Button: Delete\n> tap 3\n== Devices ==", printed);
            Assert.True(BluetoothAdapter.DefaultAdapter.IsEnabled);

            // paired again, the known prosthesis stays listed under its name, also after a restart
            printed = app.Run(script[1]);
            Assert.Contains("[4] Item: icon U+E946 | MyHand | SN1042 | Connected", LastScreen(printed));
            await app.RestartAsync();
            printed = app.Run("wait 10000 == Menü ==", "menu", "tap 5", "wait 5000 Warnings (1)");
            Assert.Contains("[4] Item: icon U+E946 | MyHand | SN1042 | Connected", LastScreen(printed));
            Assert.Equal("MyHand", Assert.Single(await app.Get<IObDeviceDbService>().GetDevicesAsync()).CustomName);

            printed = app.Run(script[2]);
            Assert.DoesNotContain("Item:", LastScreen(printed));
            Assert.Empty(await app.Get<IObDeviceDbService>().GetDevicesAsync());

            // paired again, the prosthesis, configured before, goes straight to User Training (job 5)
            var search = System.Text.RegularExpressions.Regex.Match(LastScreen(printed), @"\[(\d+)\] Button: Search for device").Groups[1].Value;
            printed = app.Run("tap " + search, "wait 1500", "tap 6", "type 5 1234", "tap 6", "wait 6000 Start using the app", "tap 2", "wait 500");
            Assert.StartsWith("== Menü ==", LastScreen(printed));
            Assert.Single(await app.Get<IObDeviceDbService>().GetDevicesAsync());
        }

        [Fact]
        public async Task Job4TheScanShowsTheProsthesisAndChoosingItOpensThePinPage()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("pairing-4-scan.txt");
            Assert.Contains("[6] Item: icon U+E98D | OB_MyoPlus_SN1042", printed);
            Assert.StartsWith("== EnterPinCodePage ==", LastScreen(printed));
        }

        [Fact]
        public async Task Job5TheRightPinPairsAndStoresTheDeviceAfterAnEmptyAndAWrongPin()
        {
            using var app = await StartAsync();
            var printed = app.RunJob("pairing-5-pair-with-pin.txt");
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
            var printed = app.RunJob("pairing-6-configure.txt");
            Assert.Contains("== InfoDialog ==", printed);
            Assert.StartsWith("== Menü ==", LastScreen(printed));
            Assert.Contains("MyHand", System.Text.Encoding.ASCII.GetString(app.Prosthesis.State.Memory));

            await app.RestartAsync();
            printed = app.RunJob("pairing-8-restart.txt");
            Assert.StartsWith("== Reconnection ==", printed);
            Assert.StartsWith("== Menü ==", LastScreen(printed));
            var device = app.Get<IMyonicDeviceService>();
            Assert.True(device.AppIsOnlineAndDriverIsInitialized);
            // the stored device keeps the PIN it was paired with
            Assert.Equal("1234", device.SelectedDevice.PinCode);
            // what the new app read back from the prosthesis
            var memory = device.Driver.Prosthesis.MyoPlusMaster.TransparentMemory;
            Assert.Equal(("MyHand", true, BrivaNex.Enumerations.AmputationSide.Right),
                (memory.ProsthesisName.Name.Trim('\0', ' '), memory.CustomInformation.ProsthesisIsConfigured, device.Driver.Prosthesis.AmputationSide));
        }

        [Fact]
        public async Task Job6ANameWithASpaceKeepsStartDisabledAndWithoutHandAndRotatorTheyAreChosen()
        {
            using var app = await StartAsync(null, "WELMEVEL_PROSTHESIS_HAND=none");
            app.Prosthesis.State.IsRotatorAttached = false;
            var printed = app.Run("tap 8", "tap 9", "type 2 japan", "tap 3", "tap 4", "wait 1000", "tap 3", "tap 4", "wait 1500", "tap 6", "type 5 1234", "tap 6", "wait 6000 ProsthesisConfigurationPage",
                "type 3 My Hand", "tap 5", "tap 12", "tap 15");
            Assert.Contains("[10] Label: bebionic", LastScreen(printed));
            Assert.Contains("[13] Label: Inactive", LastScreen(printed));
            Assert.Contains("[16] Button: Start using the app (disabled)", LastScreen(printed));

            printed = app.Run("type 3 MyHand", "tap 15", "wait 1000", "tap 2", "wait 500");
            Assert.StartsWith("== Menü ==", LastScreen(printed));
            // what the prosthesis holds: terminal device type (high nibble) and rotation deactivated (bit 2)
            var settingsFlags = app.Prosthesis.State.Memory[(int)BrivaNex.Enumerations.TransparentMemoryStartAddress.CustomInformation + 1];
            Assert.Equal(((int)BrivaNex.Enumerations.TerminalDeviceType.Bebionic, 4), (settingsFlags >> 4, settingsFlags & 4));
        }

        [Fact]
        public async Task Job7ALostConnectionShowsTheReconnectionPageAndTheTokenReconnects()
        {
            using var app = await StartAsync();
            app.RunJob("pairing-6-configure.txt");
            var device = app.Get<IMyonicDeviceService>();
            app.Prosthesis.Answering = false;
            var printed = app.RunJob("pairing-7-reconnect.txt");
            Assert.StartsWith("== Reconnection ==", LastScreen(printed));
            Assert.False(device.AppIsOnlineAndDriverIsInitialized);

            app.Prosthesis.Answering = true;
            printed = app.Run("wait 15000 == Menü ==");
            Assert.StartsWith("== Menü ==", LastScreen(printed));
            Assert.DoesNotContain("PIN", printed);
            Assert.True(device.AppIsOnlineAndDriverIsInitialized);
        }
    }
}
