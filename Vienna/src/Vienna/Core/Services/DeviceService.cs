using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using MELTAZA.LANLEBEX.Vienna.Core.Common;
using Vienna.Core.Enumerations;
using Vienna.Core.Model;

namespace Vienna.Core.Services
{
    /// <summary>
    /// Finds devices through the Bluetooth manager, connects the selected one (data source,
    /// channel, PIN or token, driver initialization), keeps the known devices in the database and
    /// reconnects the selected device when its connection is lost.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        public enum ConnectToDeviceResult
        {
            Success,
            AuthenticationFailed,
            FirmwareNotSupported,
            ConnectionFailed,
            InitializationFailed,
            Cancelled
        }

        /// <summary>
        /// Master firmware below this major version is not supported by the driver.
        /// </summary>
        private const int MIN_SUPPORTED_FIRMWARE_MAJOR_VERSION = 1;
        private static readonly TimeSpan ReconnectInterval = TimeSpan.FromSeconds(2);

        private readonly IDispatcherService dispatcherService;
        private readonly IObDeviceDbService databaseService;
        private readonly IBluetoothManager bluetoothManager;
        private readonly IBluetoothAdapterService bluetoothAdapterService;
        private readonly ITrace trace;
        private readonly SemaphoreSlim connectSemaphore = new SemaphoreSlim(1, 1);
        private readonly ObservableCollection<ObDevice> storedDevices = new ObservableCollection<ObDevice>();
        private readonly ObservableCollection<ObDevice> scannedDevices = new ObservableCollection<ObDevice>();
        private bool appIsOnlineAndDriverIsInitialized;
        private bool reconnectionObserverEnabled;
        private bool connectionThreadRunning;

        public DeviceService(IAppLifeCycleService appLifeCycleService, IDispatcherService dispatcherService,
            IObDeviceDbService databaseService, IBluetoothManager bluetoothManager,
            IBluetoothAdapterService bluetoothAdapterService, ITrace trace)
        {
            this.dispatcherService = dispatcherService;
            this.databaseService = databaseService;
            this.bluetoothManager = bluetoothManager;
            this.bluetoothAdapterService = bluetoothAdapterService;
            this.trace = trace;

            StoredDevices = new ReadOnlyObservableCollection<ObDevice>(storedDevices);
            ScannedDevices = new ReadOnlyObservableCollection<ObDevice>(scannedDevices);

            bluetoothManager.DeviceDiscovered += BluetoothManager_OnDeviceDiscovered;
            // a device the manager already knows is reported as updated when a new scan sees it
            bluetoothManager.DeviceUpdated += BluetoothManager_OnDeviceDiscovered;
            Driver.DeviceConnectionStateChanged += Driver_OnDeviceConnectionStateChanged;
            appLifeCycleService.AppEnteringModeResume += (sender, args) => StartConnectionThread(eConnectionThreadOriginator.eCtoAppLifeCycle);
        }

        public event SelectedDeviceChangedEventHandler SelectedDeviceChanged;

        public event EventHandler<bool> AppIsOnlineAndDriverIsInitializedStateChanged;

        protected BrivaNex.BrivaNex Driver { get; } = new BrivaNex.BrivaNex();

        public ReadOnlyObservableCollection<ObDevice> StoredDevices { get; }

        public ReadOnlyObservableCollection<ObDevice> ScannedDevices { get; }

        public ObDevice SelectedDevice { get; private set; }

        public bool AppIsOnlineAndDriverIsInitialized
        {
            get => appIsOnlineAndDriverIsInitialized;
            private set
            {
                if (appIsOnlineAndDriverIsInitialized == value)
                {
                    return;
                }

                appIsOnlineAndDriverIsInitialized = value;
                AppIsOnlineAndDriverIsInitializedStateChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Loads the known devices and starts connecting to the latest one.
        /// </summary>
        public async Task InitializeAsync()
        {
            storedDevices.Clear();
            foreach (var device in await databaseService.GetDevicesAsync())
            {
                storedDevices.Add(device);
            }

            var latestDevice = GetLatestConnectedDevice();
            if (latestDevice != null)
            {
                SetSelection(latestDevice);
                reconnectionObserverEnabled = true;
                StartConnectionThread(eConnectionThreadOriginator.eCtoAppStartup);
            }
        }

        public Task<bool> EnableBluetoothAdapterAsync() => bluetoothAdapterService.EnableBluetooth();

        public Task<bool> ShowBluetoothEnableDialogAsync() => bluetoothAdapterService.ShowBluetoothEnableDialog();

        public void StartDeviceScan()
        {
            scannedDevices.Clear();
            bluetoothManager.StartScan();
        }

        public void StopDeviceScan()
        {
            bluetoothManager.StopScan();
        }

        /// <summary>
        /// Connects and initializes the device; a PIN pairs it, without one its stored token is
        /// used. Any other connected device is disconnected first.
        /// </summary>
        public async Task<ConnectToDeviceResult> ConnectToDeviceAsync(ObDevice device, string pinCode = null,
            bool startReconnectionObserver = true, CancellationToken cancellationToken = default)
        {
            await connectSemaphore.WaitAsync();
            try
            {
                if (SelectedDevice != device)
                {
                    await DisconnectAsync();
                    SetSelection(device);
                }

                reconnectionObserverEnabled = startReconnectionObserver;
                return await ConnectOrDisconnectAsync(device, pinCode, cancellationToken);
            }
            finally
            {
                connectSemaphore.Release();
            }
        }

        /// <summary>
        /// Selects and connects a known device; null disconnects and clears the selection.
        /// </summary>
        public async Task SetSelectedDevice(ObDevice device)
        {
            if (device == null)
            {
                reconnectionObserverEnabled = false;
                await connectSemaphore.WaitAsync();
                try
                {
                    await DisconnectAsync();
                    SetSelection(null);
                }
                finally
                {
                    connectSemaphore.Release();
                }

                return;
            }

            if (device != SelectedDevice || !device.IsInitialized)
            {
                await ConnectToDeviceAsync(device);
            }
        }

        public async Task<bool> DeleteDeviceAsync(ObDevice device)
        {
            if (device == SelectedDevice)
            {
                await SetSelectedDevice(null);
            }

            var deleted = await databaseService.DeleteDeviceAsync(device);
            foreach (var storedDevice in storedDevices.Where(x => x.BluetoothAddress == device.BluetoothAddress).ToList())
            {
                storedDevices.Remove(storedDevice);
            }

            return deleted;
        }

        public ObDevice GetLatestConnectedDevice()
        {
            return storedDevices.Where(x => x.WasAlreadyConnected).OrderByDescending(x => x.LastTimeConnected).FirstOrDefault();
        }

        /// <summary>
        /// Takes the prosthesis name from the device as the device's custom name and stores it.
        /// </summary>
        public async Task UpdateAndStoreCustomDeviceNameAsync()
        {
            if (SelectedDevice == null)
            {
                return;
            }

            SelectedDevice.CustomName = Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name?.Trim('\0', ' ');
            if (storedDevices.Contains(SelectedDevice))
            {
                await databaseService.SaveDeviceAsync(SelectedDevice);
            }
        }

        public async Task StoreDeviceInDatabaseAsync(ObDevice device)
        {
            await databaseService.SaveDeviceAsync(device);
            if (storedDevices.All(x => x.BluetoothAddress != device.BluetoothAddress))
            {
                storedDevices.Add(device);
            }
        }

        protected virtual Task<bool> InitializeDriverAsync(ObDevice device)
        {
            return Driver.InitializeAsync();
        }

        private async Task<ConnectToDeviceResult> ConnectOrDisconnectAsync(ObDevice device, string pinCode, CancellationToken cancellationToken)
        {
            ConnectToDeviceResult result;
            try
            {
                result = await ConnectAsync(device, pinCode, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                result = ConnectToDeviceResult.Cancelled;
            }

            if (result != ConnectToDeviceResult.Success)
            {
                await DisconnectAsync();
            }

            trace.LogInfo($"Connecting {device.DiscoveredName}: {result}", nameof(DeviceService));
            return result;
        }

        private async Task<ConnectToDeviceResult> ConnectAsync(ObDevice device, string pinCode, CancellationToken cancellationToken)
        {
            bluetoothManager.StopScan();
            device.ConnectionState = ConnectionState.Connecting;
            var dataSource = device.BluetoothDataSource ?? await FindDataSourceAsync(device, cancellationToken);
            if (dataSource == null)
            {
                return ConnectToDeviceResult.ConnectionFailed;
            }

            device.BluetoothDataSource = dataSource;
            try
            {
                if (dataSource.Status != DataSourceStatus.Disconnected)
                {
                    await dataSource.StopAsync();
                }

                await dataSource.StartAsync();
            }
            catch (Exception e)
            {
                trace.LogException(e);
                return ConnectToDeviceResult.ConnectionFailed;
            }

            cancellationToken.ThrowIfCancellationRequested();
            Driver.AcceptChannel(new MELTAZA.LANLEBEX.DeviceRemoting.Channel.Channel(dataSource));
            Driver.EnableProtocolsForSimpleAuthentication(true);
            device.ConnectionState = ConnectionState.Authenticating;
            var authenticationResult = pinCode != null
                ? await Driver.Authenticator.AuthenticateAsync(pinCode, cancellationToken)
                : device.Token != null
                    ? await Driver.Authenticator.AuthenticateWithTokenAsync(device.Token, cancellationToken)
                    : AuthenticationResult.Refused;
            if (authenticationResult != AuthenticationResult.Accepted)
            {
                return authenticationResult == AuthenticationResult.Refused
                    ? ConnectToDeviceResult.AuthenticationFailed
                    : ConnectToDeviceResult.ConnectionFailed;
            }

            device.Token = Driver.Authenticator.Token;
            device.PinCode = pinCode ?? device.PinCode;
            Driver.EnableProtocolsForSimpleAuthentication(false);
            device.DeviceDriver = Driver;
            device.ConnectionState = ConnectionState.Initializing;
            var initialized = await InitializeDriverAsync(device);
            cancellationToken.ThrowIfCancellationRequested();
            if (initialized && Driver.Prosthesis.MyoPlusMaster.FirmwareVersion.Major < MIN_SUPPORTED_FIRMWARE_MAJOR_VERSION)
            {
                return ConnectToDeviceResult.FirmwareNotSupported;
            }

            if (!initialized || !Driver.Connected)
            {
                return ConnectToDeviceResult.InitializationFailed;
            }

            device.LastTimeConnected = DateTime.Now;
            device.ConnectionState = ConnectionState.Initialized;
            if (storedDevices.Contains(device))
            {
                await databaseService.SaveDeviceAsync(device);
            }

            AppIsOnlineAndDriverIsInitialized = true;
            return ConnectToDeviceResult.Success;
        }

        // A known device without a data source is looked up in the manager's list, else scanned for.
        private async Task<IBluetoothDataSource> FindDataSourceAsync(ObDevice device, CancellationToken cancellationToken)
        {
            var dataSource = bluetoothManager.DeviceList.FirstOrDefault(x => x.Address == device.BluetoothAddress);
            if (dataSource != null)
            {
                return dataSource;
            }

            var found = new TaskCompletionSource<IBluetoothDataSource>();
            BluetoothDataSourceDiscoveredEventHandler discovered = (sender, source) =>
            {
                if (source.Address == device.BluetoothAddress)
                    found.TrySetResult(source);
            };
            EventHandler finished = (sender, args) => found.TrySetResult(null);
            bluetoothManager.DeviceDiscovered += discovered;
            bluetoothManager.DeviceDiscoveryFinished += finished;
            try
            {
                using (cancellationToken.Register(() => found.TrySetCanceled()))
                {
                    bluetoothManager.StartScan();
                    return await found.Task;
                }
            }
            finally
            {
                bluetoothManager.DeviceDiscovered -= discovered;
                bluetoothManager.DeviceDiscoveryFinished -= finished;
                bluetoothManager.StopScan();
            }
        }

        private async Task DisconnectAsync()
        {
            AppIsOnlineAndDriverIsInitialized = false;
            var device = SelectedDevice;
            if (device != null)
            {
                // not Initialized any more, so releasing the channel starts no reconnection
                device.ConnectionState = ConnectionState.Disconnecting;
            }

            Driver.ReleaseChannel();
            if (device == null)
            {
                return;
            }

            if (device.BluetoothDataSource != null && device.BluetoothDataSource.Status != DataSourceStatus.Disconnected)
            {
                await device.BluetoothDataSource.StopAsync();
            }

            device.ConnectionState = ConnectionState.Disconnected;
        }

        private void SetSelection(ObDevice device)
        {
            if (SelectedDevice != null)
            {
                SelectedDevice.IsSelected = false;
            }

            SelectedDevice = device;
            if (device != null)
            {
                device.IsSelected = true;
            }

            SelectedDeviceChanged?.Invoke(this, device);
        }

        private void Driver_OnDeviceConnectionStateChanged(VirtualDevice sender, DeviceConnectionState state)
        {
            var device = SelectedDevice;
            if (state != DeviceConnectionState.Disconnected || device == null || !device.IsInitialized)
            {
                return;
            }

            device.ConnectionState = ConnectionState.Disconnected;
            AppIsOnlineAndDriverIsInitialized = false;
            StartConnectionThread(eConnectionThreadOriginator.eCtoReconnectOnPollingTimedOut);
        }

        /// <summary>
        /// Connects the selected device with its token, retrying until it is initialized, the
        /// selection changes, the token is refused or the observer is turned off.
        /// </summary>
        private async void StartConnectionThread(eConnectionThreadOriginator originator)
        {
            var connectionThreadResult = new ConnectionThreadResult(originator) { Device = SelectedDevice };
            var device = connectionThreadResult.Device;
            if (connectionThreadRunning || device == null || device.IsInitialized || !reconnectionObserverEnabled)
            {
                return;
            }

            connectionThreadRunning = true;
            trace.LogInfo($"Connection thread for {device.DiscoveredName}: {ConnectionThreadResult.OriginatorName(originator)}", nameof(DeviceService));
            try
            {
                while (true)
                {
                    ConnectToDeviceResult result;
                    await connectSemaphore.WaitAsync();
                    try
                    {
                        if (SelectedDevice != device || device.IsInitialized || !reconnectionObserverEnabled)
                        {
                            break;
                        }

                        result = await ConnectOrDisconnectAsync(device, null, CancellationToken.None);
                    }
                    finally
                    {
                        connectSemaphore.Release();
                    }

                    if (result == ConnectToDeviceResult.AuthenticationFailed)
                    {
                        connectionThreadResult.TokenAuthenticationFailed = true;
                        break;
                    }

                    if (result != ConnectToDeviceResult.Success)
                    {
                        await Task.Delay(ReconnectInterval);
                    }
                }
            }
            catch (Exception e)
            {
                trace.LogException(e);
            }
            finally
            {
                connectionThreadRunning = false;
            }
        }

        private void BluetoothManager_OnDeviceDiscovered(object sender, IBluetoothDataSource dataSource)
        {
            dispatcherService.InvokeOnUiThread(() =>
            {
                if (scannedDevices.Any(x => x.BluetoothAddress == dataSource.Address))
                {
                    return;
                }

                // a device the app knows is offered as stored (its name and token)
                var device = storedDevices.FirstOrDefault(x => x.BluetoothAddress == dataSource.Address) ?? new ObDevice
                {
                    BluetoothAddress = dataSource.Address,
                    MacAddress = dataSource.Address,
                    DiscoveredName = dataSource.Name
                };
                device.BluetoothDataSource = dataSource;
                scannedDevices.Add(device);
            });
        }
    }
}
