/*
 * Contract for device discovery as a channel provider: scans start and stop explicitly, and found
 * or updated devices are raised as events and kept in an observable list.
 */
using System;
using System.Collections.ObjectModel;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;

namespace MELTAZA.LANLEBEX.Bluetooth
{
    /// <summary>
    /// Passes the device directly as the second argument, not wrapped in an EventArgs object.
    /// </summary>
    public delegate void BluetoothDataSourceDiscoveredEventHandler(object sender, IBluetoothDataSource device);

    public interface IBluetoothManager : IChannelProvider
    {
        event BluetoothDataSourceDiscoveredEventHandler DeviceDiscovered;

        event EventHandler DeviceDiscoveryFinished;

        event BluetoothDataSourceDiscoveredEventHandler DeviceUpdated;

        ObservableCollection<IBluetoothDataSource> DeviceList { get; }

        bool IsScanning { get; }

        TimeSpan ScanningDuration { get; set; }

        void StartScan();

        void StopScan();
    }
}
