using Android.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.Classic
{
    /// <summary>
    /// Classic Bluetooth discovery through the adapter: paired and found devices are kept in
    /// DeviceList, one SppDataSource_Droid per device. A data source that connects provides a
    /// channel; it collapses when the connection ends.
    /// </summary>
    public class BluetoothClassicManager_Droid : IBluetoothClassicManager
    {
        private static readonly string TAG = "BluetoothClassicManager";
        private readonly BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
        private readonly BluetoothBroadcastReceiver receiver = new BluetoothBroadcastReceiver();
        private readonly Dictionary<IVirtualDataSource, Channel> channels = new Dictionary<IVirtualDataSource, Channel>();
        private readonly ITrace trace;
        private CancellationTokenSource scanTimeout;

        public BluetoothClassicManager_Droid(ITrace trace)
        {
            this.trace = trace;
            receiver.DeviceDiscovered += Receiver_DeviceDiscovered;
            receiver.DiscoveryFinished += Receiver_DiscoveryFinished;
            receiver.RegisterReceiver();
        }

        public event BluetoothDataSourceDiscoveredEventHandler DeviceDiscovered;
        public event EventHandler DeviceDiscoveryFinished;
        public event BluetoothDataSourceDiscoveredEventHandler DeviceUpdated;
        public event EventHandler StartScanFailed;
        public event EventHandler StopScanFailed;
        public event ChannelEventHandler ChannelProvided;
        public event ChannelEventHandler ChannelCollapsed;

        public ObservableCollection<IBluetoothDataSource> DeviceList { get; } = new ObservableCollection<IBluetoothDataSource>();

        public bool IsScanning { get; private set; }

        public TimeSpan ScanningDuration { get; set; } = TimeSpan.FromSeconds(12);

        public bool UseInsecureRfcommSocketDefaultSetting { get; set; }

        /// <summary>
        /// Paired devices are listed at once, since they may not answer an inquiry; the scan stops
        /// after ScanningDuration.
        /// </summary>
        public void StartScan()
        {
            foreach (var device in adapter.BondedDevices)
                AddOrUpdate(device);

            if (!adapter.StartDiscovery())
            {
                trace?.LogWarning("Discovery could not be started", TAG);
                StartScanFailed?.Invoke(this, EventArgs.Empty);
                return;
            }

            IsScanning = true;
            scanTimeout?.Cancel();
            var timeout = scanTimeout = new CancellationTokenSource();
            // The scan ends on the thread that started it (the UI thread).
            var scheduler = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            Task.Delay(ScanningDuration, timeout.Token).ContinueWith(t => StopScan(), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, scheduler);
        }

        public void StopScan()
        {
            scanTimeout?.Cancel();
            if (!IsScanning)
                return;
            if (!adapter.CancelDiscovery())
                StopScanFailed?.Invoke(this, EventArgs.Empty);
            FinishScan();
        }

        private void FinishScan()
        {
            if (!IsScanning)
                return;
            IsScanning = false;
            DeviceDiscoveryFinished?.Invoke(this, EventArgs.Empty);
        }

        private void Receiver_DiscoveryFinished(object sender, EventArgs e)
        {
            // The adapter ends an inquiry on its own after about 12 s; a longer scan starts another.
            if (IsScanning && scanTimeout != null && !scanTimeout.IsCancellationRequested)
            {
                adapter.StartDiscovery();
                return;
            }
            FinishScan();
        }

        private void Receiver_DeviceDiscovered(object sender, BluetoothDevice device)
        {
            if (IsScanning)
                AddOrUpdate(device);
        }

        private void AddOrUpdate(BluetoothDevice device)
        {
            var known = DeviceList.FirstOrDefault(d => d.Address == device.Address);
            if (known != null)
            {
                DeviceUpdated?.Invoke(this, known);
                return;
            }

            var dataSource = new SppDataSource_Droid(device) { UseInsecureRfcommSocket = UseInsecureRfcommSocketDefaultSetting };
            dataSource.StatusChanged += DataSource_StatusChanged;
            DeviceList.Add(dataSource);
            DeviceDiscovered?.Invoke(this, dataSource);
        }

        private void DataSource_StatusChanged(IVirtualDataSource sender, DataSourceStatus status)
        {
            Channel channel;
            lock (channels)
            {
                channels.TryGetValue(sender, out channel);
                if (status == DataSourceStatus.Connected && channel == null)
                    channels[sender] = channel = new Channel(sender);
                else if (status != DataSourceStatus.Connected && status != DataSourceStatus.ConnectPending && channel != null)
                    channels.Remove(sender);
                else
                    return;
            }

            if (status == DataSourceStatus.Connected)
                ChannelProvided?.Invoke(this, channel);
            else
                ChannelCollapsed?.Invoke(this, channel);
        }
    }
}
