using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using BrivaNex.Enumerations;
using BrivaNex.Prosthesis.Hand;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using Prosthesis;
using Xunit;

namespace WelmeVel.Tests.DeviceDriver
{
    /// <summary>
    /// The driver against the simulated prosthesis over in-memory pipes, connected the way the
    /// device service connects it: channel, PIN, protocol switch, initialisation.
    /// </summary>
    public class BrivaNexTests : IDisposable
    {
        private const string PIN = "4711";
        private readonly SimulatedProsthesis prosthesis = new SimulatedProsthesis("MyoPlus_SIM0001", PIN);
        private readonly PipeDataSource dataSource;
        private readonly AnonymousPipeServerStream fromDevice = new AnonymousPipeServerStream(PipeDirection.Out);
        private readonly BrivaNex.BrivaNex driver = new BrivaNex.BrivaNex();

        public BrivaNexTests()
        {
            var toDevice = new AnonymousPipeServerStream(PipeDirection.Out);
            _ = prosthesis.ServeAsync(new AnonymousPipeClientStream(PipeDirection.In, toDevice.ClientSafePipeHandle),
                fromDevice);
            dataSource = new PipeDataSource(new AnonymousPipeClientStream(PipeDirection.In,
                fromDevice.ClientSafePipeHandle), toDevice);
        }

        public void Dispose()
        {
            dataSource.StopAsync().Wait();
            fromDevice.Dispose();
        }

        private async Task<AuthenticationResult> ConnectAsync(string pin)
        {
            driver.AcceptChannel(new Channel(dataSource));
            await dataSource.StartAsync();
            var result = await driver.Authenticator.AuthenticateAsync(pin);
            driver.EnableProtocolsForSimpleAuthentication(false);
            return result;
        }

        [Fact]
        public async Task ConnectsWithThePinAndInitializes()
        {
            Assert.Equal(AuthenticationResult.Accepted, await ConnectAsync(PIN));
            Assert.True(await driver.InitializeAsync());

            var master = driver.Prosthesis.MyoPlusMaster;
            Assert.Equal(new Version(2, 1, 0), master.FirmwareVersion);
            Assert.Equal(350, master.CpNumber);
            Assert.True(master.IsDigitalHandAttached && master.IsRotatorAttached);
            Assert.IsType<MyoBockHand>(driver.Prosthesis.ProstheticHand);
            Assert.Equal(65, driver.Prosthesis.ProstheticHand.Version.CpNumber);
            Assert.Equal(80, driver.Prosthesis.Battery.Level);
            Assert.Equal("MyoPlus_SIM0001", master.TransparentMemory.ProsthesisName.Name.TrimEnd('\0'));
        }

        [Fact]
        public async Task RefusesAWrongPin()
        {
            Assert.Equal(AuthenticationResult.Refused, await ConnectAsync("0000"));
            Assert.False(await driver.InitializeAsync());
        }

        [Fact]
        public async Task ReportsErrorsAndTimeouts()
        {
            await ConnectAsync(PIN);

            // deleting a recording the device does not hold is answered with an error byte
            var deleteResult = await driver.Prosthesis.MyoPlusMaster.DeleteRecordingsAsync(new[] { 99 });
            Assert.Equal(TaskResultType.FailedWithErrorCode, deleteResult.ResultType);

            prosthesis.Answering = false;
            Assert.Equal(TaskResultType.TimedOut, (await driver.Prosthesis.Battery.InitializeAsync()).ResultType);
        }

        [Fact]
        public async Task StoresListsAndDeletesARecording()
        {
            await ConnectAsync(PIN);
            var recording = new Recording(HandPosition.Extended, new[] { ClassId.OpenHand, ClassId.CloseHand }.ToList(), 4, Issuer.OT);

            Assert.True((await recording.StartRecordingAsync(driver, 1, 1)).IsSuccess);
            await Task.Delay(600);
            var storeResult = await recording.StoreRecordingAsync(driver);
            Assert.True(storeResult.IsSuccess);

            var master = driver.Prosthesis.MyoPlusMaster;
            Assert.True((await master.ReadRecordingsAsync()).IsSuccess);
            var listed = Assert.Single(master.BasicSet.Recordings);
            Assert.Equal((storeResult.Payload, 4, HandPosition.Extended), (listed.Id, listed.Position, listed.HandPosition));
            Assert.Equal(recording.MovementPatternIds, listed.MovementPatternIds);
            Assert.Equal(ProsthesisState.RECORDING_CAPACITY - 1, master.RemainingRecordingCount);

            Assert.True((await master.DeleteRecordingsAsync(new[] { listed.Id })).IsSuccess);
            await master.ReadRecordingsAsync();
            Assert.False(master.RecordingsDoExist);
        }

        /// <summary>
        /// A data source on a pair of streams, as a serial link gives them.
        /// </summary>
        private sealed class PipeDataSource : IVirtualDataSource
        {
            private readonly Stream input;
            private readonly Stream output;

            public PipeDataSource(Stream input, Stream output)
            {
                this.input = input;
                this.output = output;
            }

            public event BytesReceivedEventHandler BytesReceived;
            public event StatusChangedEventHandler StatusChanged;
            public string Name { get; set; }
            public DataSourceStatus Status { get; private set; }

            public void SendBytes(byte[] bytes, uint uiSize)
            {
                output.Write(bytes, 0, (int)uiSize);
                output.Flush();
            }

            public Task StartAsync()
            {
                Task.Run(async () =>
                {
                    var buffer = new byte[1024];
                    int count;
                    while ((count = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        BytesReceived?.Invoke(this, buffer, (uint)count);
                });
                Status = DataSourceStatus.Connected;
                StatusChanged?.Invoke(this, Status);
                return Task.CompletedTask;
            }

            public Task StopAsync()
            {
                output.Dispose();
                Status = DataSourceStatus.Disconnected;
                StatusChanged?.Invoke(this, Status);
                return Task.CompletedTask;
            }
        }
    }
}
