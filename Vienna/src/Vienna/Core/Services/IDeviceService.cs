/*
 * Contract for managing devices: stored and scanned device lists, starting and stopping scans, and
 * connecting with an optional PIN and cancellation. It also covers choosing the selected device
 * and saving or deleting devices. Events report when the selection changes and when the
 * online-and-initialized state flips.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Vienna.Core.Model;

namespace Vienna.Core.Services
{
    public interface IDeviceService
    {
        event SelectedDeviceChangedEventHandler SelectedDeviceChanged;

        bool AppIsOnlineAndDriverIsInitialized { get; }
        event EventHandler<bool> AppIsOnlineAndDriverIsInitializedStateChanged;
        Task<bool> EnableBluetoothAdapterAsync();
        Task<bool> ShowBluetoothEnableDialogAsync();
        
        Task InitializeAsync();
        ReadOnlyObservableCollection<ObDevice> StoredDevices { get; }
        ReadOnlyObservableCollection<ObDevice> ScannedDevices { get; }
        void StartDeviceScan();
        void StopDeviceScan();
        
        /// <summary>
        /// By default a connection is tried without a PIN and starts the reconnection observer. The
        /// result type is declared inside the DeviceService class.
        /// </summary>
        Task<DeviceService.ConnectToDeviceResult> ConnectToDeviceAsync(ObDevice device, string pinCode = null, bool startReconnectionObserver = true, CancellationToken cancellationToken = default);
        Task SetSelectedDevice(ObDevice device);
        ObDevice SelectedDevice { get; }
        Task<bool> DeleteDeviceAsync(ObDevice device);
        ObDevice GetLatestConnectedDevice();

        Task UpdateAndStoreCustomDeviceNameAsync();
        Task StoreDeviceInDatabaseAsync(ObDevice device);
    }
}
