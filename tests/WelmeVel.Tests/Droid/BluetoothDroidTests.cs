using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Droid.Classic;
using MELTAZA.LANLEBEX.Bluetooth.Exceptions;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Droid.Trace;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using Xunit;

namespace WelmeVel.Tests.Droid
{
    [Collection("Android")]
    public class BluetoothDroidTests
    {
        [Fact]
        public async Task ScanFindsDeviceInRangeAndItsConnectionCarriesBytesUntilItLeaves()
        {
            AndroidApp.Install();
            const string address = "00:80:25:00:00:01";
            BluetoothRadio.Add(address, "Echo", BluetoothDeviceType.Classic, (input, output) =>
            {
                var buffer = new byte[64];
                int n;
                while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                    output.Write(buffer, 0, n);
            });
            var manager = new BluetoothClassicManager_Droid(new OBTrace_Droid()) { ScanningDuration = TimeSpan.FromMilliseconds(800) };
            var found = new TaskCompletionSource<IBluetoothDataSource>();
            var finished = new TaskCompletionSource<bool>();
            var collapsed = new TaskCompletionSource<Channel>();
            var received = new TaskCompletionSource<byte[]>();
            var providedChannel = new TaskCompletionSource<Channel>();
            manager.DeviceDiscovered += (s, d) => { if (d.Address == address) found.TrySetResult(d); };
            manager.DeviceDiscoveryFinished += (s, e) => finished.TrySetResult(true);
            manager.ChannelProvided += (s, c) => providedChannel.TrySetResult(c);
            manager.ChannelCollapsed += (s, c) => collapsed.TrySetResult(c);

            manager.StartScan();
            var device = await found.Task.WaitAsync(TimeSpan.FromSeconds(5));
            await finished.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.False(manager.IsScanning);
            Assert.Equal("Echo", device.Name);
            Assert.Single(manager.DeviceList, d => d.Address == address);

            device.BytesReceived += (s, bytes, size) => received.TrySetResult(bytes.Take((int)size).ToArray());
            await device.StartAsync().WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(DataSourceStatus.Connected, device.Status);
            Assert.Equal(BluetoothBondState.Bonded, device.BluetoothBondState);
            var provided = await providedChannel.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Same(device, provided.DataSource);
            device.SendBytes(new byte[] { 0xA5, 1, 2 }, 3);
            Assert.Equal(new byte[] { 0xA5, 1, 2 }, await received.Task.WaitAsync(TimeSpan.FromSeconds(5)));

            BluetoothRadio.Remove(address);
            Assert.Same(provided, await collapsed.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Equal(DataSourceStatus.Disconnected, device.Status);
            await Assert.ThrowsAsync<BluetoothConnectionFailedException>(() => device.StartAsync().WaitAsync(TimeSpan.FromSeconds(5)));
        }
    }

    /// <summary>Installs the app's manifest on the Android stand-in (once, with a fresh data folder) and a container with the trace.</summary>
    internal static class AndroidApp
    {
        private static readonly object sync = new object();

        public static string RepoRoot
        {
            get
            {
                var dir = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "WelmeVel.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static void Install()
        {
            lock (sync)
            {
                BluetoothAdapter.DiscoveryDuration = TimeSpan.FromMilliseconds(300);
                DIProvider.Init(new Container());
                if (Application.Context == null)
                    ActivityThread.Start(Path.Combine(RepoRoot, "WelmeVel.Droid", "Properties", "AndroidManifest.xml"),
                        Path.Combine(Path.GetTempPath(), "welmevel-test-" + Guid.NewGuid().ToString("N")));
            }
        }

        private sealed class Container : IDependencyRegistrationContainer
        {
            private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>> { [typeof(ITrace)] = () => new OBTrace_Droid() };

            public void Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface => factories[typeof(TInterface)] = Activator.CreateInstance<TClass>;
            public bool IsRegistered<TInterface>() => factories.ContainsKey(typeof(TInterface));
            public TInterface Resolve<TInterface>() where TInterface : class => (TInterface)factories[typeof(TInterface)]();
        }
    }
}
