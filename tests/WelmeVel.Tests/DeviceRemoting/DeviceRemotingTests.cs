using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting;
using Xunit;

namespace WelmeVel.Tests.DeviceRemoting
{
    public class DeviceRemotingTests
    {
        // A driver the way BrivaNex is one: alive command "v", protocol switch, received frames kept.
        private class Driver : ViennaDevice
        {
            public readonly ConcurrentQueue<ProtocolEvent> Received = new ConcurrentQueue<ProtocolEvent>();
            public volatile bool IsInitialized;

            public Driver(bool simpleAuthentication)
            {
                SupportsSimpleAuthentication = simpleAuthentication;
                Authenticator = new SimpleAuthenticator(this);
            }

            public void EnableProtocolsForSimpleAuthentication(bool enabled)
            {
                Channel.Protocols["BASICPROTOCOL"].Enabled = enabled;
                Channel.Protocols["VIENNAPROTOCOL"].Enabled = !enabled;
            }

            protected override async void OnSendAliveCommand(IChannel channel)
            {
                base.OnSendAliveCommand(channel);
                if (IsInitialized)
                {
                    await Task.Yield();
                    SendCommand("v", null);
                }
            }

            protected override bool OnProtocolReceived(ProtocolEvent ev)
            {
                Received.Enqueue(ev);
                return base.OnProtocolReceived(ev);
            }
        }

        // The link: frames the driver sends are decoded and answered by Device (same protocol, no answer when null).
        private class Link : IVirtualDataSource
        {
            private readonly FrameCodec codec = new FrameCodec();
            public Func<Frame, byte[]> Device;

            public event BytesReceivedEventHandler BytesReceived;
            public event StatusChangedEventHandler StatusChanged;
            public string Name { get; set; }
            public DataSourceStatus Status => DataSourceStatus.Connected;

            public void SendBytes(byte[] bytes, uint uiSize)
            {
                foreach (var frame in codec.Decode(bytes, (int)uiSize))
                {
                    var answer = Device?.Invoke(frame);
                    if (answer != null)
                    {
                        Receive(FrameCodec.Encode(frame.ProtocolId, answer));
                    }
                }
            }

            public void Receive(byte[] bytes) => BytesReceived?.Invoke(this, bytes, (uint)bytes.Length);
            public Task StartAsync() => Task.CompletedTask;
            public Task StopAsync() => Task.CompletedTask;
        }

        private static (Driver, Link) Connect(bool simpleAuthentication)
        {
            var link = new Link();
            var driver = new Driver(simpleAuthentication);
            driver.AcceptChannel(new Channel(link));
            return (driver, link);
        }

        [Fact]
        public void FramesSurviveSplitReadsAndBadChecksumsAndCommandsArriveWhole()
        {
            var (driver, link) = Connect(false);
            string command = null;
            byte[] parameter = null;
            link.Device = frame =>
            {
                command = ViennaProtocol.DecodeCommand(frame.Payload, out parameter);
                return null;
            };
            driver.SendCommand("di", new byte[] { 1, 2, 255 });
            Assert.Equal("di", command);
            Assert.Equal(new byte[] { 1, 2, 255 }, parameter);

            var first = FrameCodec.Encode(ViennaDevice.VIENNA_PROTOCOL_ID, new byte[] { 0x58, 0, 0, 7 });
            var broken = FrameCodec.Encode(ViennaDevice.VIENNA_PROTOCOL_ID, new byte[] { 0x50, 0 });
            broken[broken.Length - 1] ^= 0xFF;
            var second = FrameCodec.Encode(ViennaDevice.VIENNA_PROTOCOL_ID, new byte[] { 0x76 });
            var stream = first.Concat(broken).Concat(second).ToArray();
            link.Receive(stream.Take(3).ToArray());
            Assert.Empty(driver.Received);
            link.Receive(stream.Skip(3).ToArray());

            Assert.Equal(new[] { new byte[] { 0x58, 0, 0, 7 }, new byte[] { 0x76 } },
                driver.Received.Select(x => x.Data.ToArray()));
            Assert.All(driver.Received, x => Assert.IsType<ViennaProtocolEvent>(x));
        }

        [Fact]
        public async Task PinIsCheckedWhilePairingAndTheTokenReconnects()
        {
            var (driver, link) = Connect(true);
            var token = new byte[] { 9, 8, 7, 6 };
            link.Device = frame =>
            {
                if (frame.ProtocolId != ViennaDevice.BASIC_PROTOCOL_ID)
                {
                    return null;
                }

                var data = frame.Payload.Skip(1).ToArray();
                var pin = frame.Payload[0] == SimpleAuthenticator.PIN_REQUEST;
                var right = pin ? System.Text.Encoding.ASCII.GetString(data) == "1234" : data.SequenceEqual(token);
                var reply = new[] { frame.Payload[0], (byte)(right ? 0 : 1) };
                return right && pin ? reply.Concat(token).ToArray() : reply;
            };

            Assert.Equal(AuthenticationResult.Refused, await driver.Authenticator.AuthenticateAsync("0000"));
            Assert.Null(driver.Authenticator.Token);
            Assert.Equal(AuthenticationResult.Accepted, await driver.Authenticator.AuthenticateAsync("1234"));
            Assert.Equal(token, driver.Authenticator.Token);
            Assert.Equal(AuthenticationResult.Accepted, await driver.Authenticator.AuthenticateWithTokenAsync(token));
            Assert.Equal(AuthenticationResult.Refused, await driver.Authenticator.AuthenticateWithTokenAsync(new byte[] { 1 }));

            // Commands' answers are read only once the driver has switched to the Vienna protocol.
            var answer = FrameCodec.Encode(ViennaDevice.VIENNA_PROTOCOL_ID, new byte[] { 0x76 });
            link.Receive(answer);
            Assert.DoesNotContain(driver.Received, x => x is ViennaProtocolEvent);
            driver.EnableProtocolsForSimpleAuthentication(false);
            link.Receive(answer);
            Assert.Contains(driver.Received, x => x is ViennaProtocolEvent);
        }

        [Fact]
        public async Task DeviceThatStopsAnsweringTheAliveCommandIsReportedDisconnected()
        {
            var (driver, link) = Connect(false);
            driver.SendAliveInterval = TimeSpan.FromMilliseconds(30);
            driver.AliveTimeoutInterval = TimeSpan.FromMilliseconds(150);
            driver.AutoDeviceTimeoutDetection = true;
            driver.IsInitialized = true;
            driver.AcceptChannel(driver.Channel);
            var alives = 0;
            var answering = true;
            link.Device = frame =>
            {
                Interlocked.Increment(ref alives);
                return Volatile.Read(ref answering) ? new byte[] { 0x76 } : null;
            };
            var disconnected = new TaskCompletionSource<bool>();
            driver.DeviceConnectionStateChanged += (sender, state) =>
            {
                if (state == DeviceConnectionState.Disconnected) disconnected.TrySetResult(true);
            };

            for (var i = 0; i < 250 && Volatile.Read(ref alives) < 10; i++)
            {
                await Task.Delay(20);
            }

            Assert.True(Volatile.Read(ref alives) >= 10);
            Assert.False(disconnected.Task.IsCompleted);
            Assert.True(driver.Connected);

            Volatile.Write(ref answering, false);
            Assert.Same(disconnected.Task, await Task.WhenAny(disconnected.Task, Task.Delay(5000)));
            Assert.False(driver.Connected);
        }
    }
}
