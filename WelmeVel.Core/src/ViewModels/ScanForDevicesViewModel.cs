/*
 * Drives the device-pairing scan page. While the page is shown, it keeps the device service
 * scanning and exposes the scanned devices for binding. Selecting a device navigates to the PIN
 * entry page with that device as the parameter. OnResume subscribes to the app-sleep and Bluetooth
 * state events and starts the scan, and OnSuspend removes both handlers and stops it. If the app
 * goes to sleep or the Bluetooth adapter leaves the powered-on state, the base class's
 * CancelDeviceBindingAsync runs. navigationService is not assigned in this class, so it comes from
 * the base class.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Model;

namespace WelmeVel.Core.ViewModels
{
    public class ScanForDevicesViewModel : DeviceBindingBaseViewModel
    {
        private readonly IAppLifeCycleService appLifeCycleService;
        private readonly IBluetoothAdapterService bluetoothAdapterService;
        private readonly IMyonicDeviceService deviceService;
        private readonly INavigationServiceExtension navigationServiceExtension;
        private AsyncCommand<ObDevice> selectDeviceCommand;

        public ScanForDevicesViewModel(IMyonicDeviceService deviceService, INavigationServiceExtension navigationServiceExtension, IOBNavigationService navigationService,
                                       IAppLifeCycleService appLifeCycleService, IBluetoothAdapterService bluetoothAdapterService,
                                       ITrace trace, IOBDialogService dialogService) : base(deviceService, navigationServiceExtension, navigationService, trace, dialogService)
        {
            this.deviceService = deviceService;
            this.navigationServiceExtension = navigationServiceExtension;
            this.appLifeCycleService = appLifeCycleService;
            this.bluetoothAdapterService = bluetoothAdapterService;
        }

        /// <summary>
        /// Returns the service's own read-only collection on every read, so bound views follow the
        /// service as it adds devices.
        /// </summary>
        public ReadOnlyObservableCollection<ObDevice> ScannedDevices => deviceService.ScannedDevices;

        public AsyncCommand<ObDevice> SelectDeviceCommand
        {
            get
            {
                // Created once on first read; no exception handler is passed, unlike the commands
                // of the other pages.
                return selectDeviceCommand = selectDeviceCommand ??
                                             new AsyncCommand<ObDevice>(NavigateToEnterPinPageAsync);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            appLifeCycleService.AppEnteringModeSleep += AppLifeCycleService_OnAppEnteringModeSleep;
            bluetoothAdapterService.BluetoothStateChanged += BluetoothAdapterService_OnBluetoothStateChanged;
            StartDeviceScan();
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            appLifeCycleService.AppEnteringModeSleep -= AppLifeCycleService_OnAppEnteringModeSleep;
            bluetoothAdapterService.BluetoothStateChanged -= BluetoothAdapterService_OnBluetoothStateChanged;
            StopDeviceScan();
        }

        /// <summary>
        /// Declared async void because event handlers return void, so the raiser does not wait for
        /// the cancellation.
        /// </summary>
        private async void AppLifeCycleService_OnAppEnteringModeSleep(object sender, System.EventArgs e)
        {
            await CancelDeviceBindingAsync();
        }

        private async void BluetoothAdapterService_OnBluetoothStateChanged(object sender,
                                                                           BluetoothStateChangedEventArgs e)
        {
            // Any state other than PoweredOn counts, so a transitional adapter state also cancels
            // the binding.
            if (e.NewState != BluetoothAdapterState.PoweredOn)
            {
                await CancelDeviceBindingAsync();
            }
        }

        private async Task NavigateToEnterPinPageAsync(ObDevice selectedDevice)
        {
            await navigationService.NavigateTo("EnterPinCodePage", selectedDevice);
        }

        private void StartDeviceScan()
        {
            deviceService.StartDeviceScan();
        }

        private void StopDeviceScan()
        {
            deviceService.StopDeviceScan();
        }
    }
}
