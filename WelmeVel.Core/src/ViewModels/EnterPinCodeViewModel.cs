/*
 * Connects the chosen device with a PIN the user types, then routes to prosthesis configuration or
 * user training. While the page is active it listens for app sleep and Bluetooth state changes. On
 * Android either event cancels the running connection attempt through a shared cancellation
 * source. During an attempt, device-binding cancellation is blocked and IsConnecting is set, and a
 * finally block restores both. A wrong PIN only marks the entry as invalid; other failures show a
 * dialog, unless the attempt was cancelled, and cancel the binding.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Model;
using Vienna.Core.Services;
using static Vienna.Core.Services.DeviceService;
using Xamarin.Essentials;

namespace WelmeVel.Core.ViewModels
{
    public class EnterPinCodeViewModel : DeviceBindingBaseViewModel
    {
        private readonly IAppLifeCycleService appLifeCycleService;
        private readonly IBluetoothAdapterService bluetoothAdapterService;
        private readonly ITranslationService translationService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IOBDialogService dialogService;

        /// <summary>
        /// Created for each attempt and set to null after a completed attempt; the cancel handlers
        /// use the null-conditional call because it can be null.
        /// </summary>
        private CancellationTokenSource connectCts;
        private AsyncCommand connectWithPinCodeCommand;
        private bool isConnecting;
        private string pinCode;
        private bool pinIsInvalid;
        private ObDevice selectedDevice;

        public EnterPinCodeViewModel(IOBDialogService dialogService,
                                     IMyonicDeviceService deviceService,
                                     INavigationServiceExtension navigationServiceExtension,
                                     IOBNavigationService navigationService,
                                     ITrace trace,
                                     IAppLifeCycleService appLifeCycleService,
                                     IBluetoothAdapterService bluetoothAdapterService,
                                     ITranslationService translationService)
            : base(deviceService, navigationServiceExtension, navigationService, trace, dialogService)
        {
            this.dialogService = dialogService;
            this.deviceService = deviceService;
            this.appLifeCycleService = appLifeCycleService;
            this.bluetoothAdapterService = bluetoothAdapterService;
            this.translationService = translationService;
        }

        public AsyncCommand ConnectWithPinCodeCommand => connectWithPinCodeCommand ?? (connectWithPinCodeCommand = new AsyncCommand(ConnectWithPinCodeAsync, CanSetPinCode));

        public bool IsConnecting
        {
            get { return isConnecting; }
            set { Set(ref isConnecting, value); }
        }

        /// <summary>
        /// Editing the PIN clears an earlier wrong-PIN marker and re-evaluates whether the connect
        /// command can run.
        /// </summary>
        public string PinCode
        {
            get { return pinCode; }
            set
            {
                Set(ref pinCode, value);
                this.PinIsInvalid = false;
                this.ConnectWithPinCodeCommand.RaiseCanExecuteChanged();
            }
        }

        public bool PinIsInvalid
        {
            get { return pinIsInvalid; }
            set { Set(ref pinIsInvalid, value); }
        }

        /// <summary>
        /// Assigning a device resets the PIN to empty. Through the PinCode setter this also clears
        /// the invalid flag and disables the connect command.
        /// </summary>
        public ObDevice SelectedDevice
        {
            get { return selectedDevice; }
            set
            {
                this.selectedDevice = value;
                PinCode = string.Empty;
            }
        }

        /// <summary>
        /// Handlers are attached here and detached in OnSuspend, so cancellation reacts only while
        /// the page is active.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            this.appLifeCycleService.AppEnteringModeSleep += AppLifeCycleService_OnAppEnteringModeSleep;
            this.bluetoothAdapterService.BluetoothStateChanged += BluetoothAdapterService_OnBluetoothStateChanged;
        }

        public override void OnSuspend()
        {
            base.OnSuspend();

            this.appLifeCycleService.AppEnteringModeSleep -= AppLifeCycleService_OnAppEnteringModeSleep;
            this.bluetoothAdapterService.BluetoothStateChanged -= BluetoothAdapterService_OnBluetoothStateChanged;
        }

        /// <summary>
        /// On Android, sending the app to sleep cancels a running connection attempt; on other
        /// platforms the attempt continues.
        /// </summary>
        private void AppLifeCycleService_OnAppEnteringModeSleep(object sender, EventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                connectCts?.Cancel();
            }
        }

        private void BluetoothAdapterService_OnBluetoothStateChanged(object sender, BluetoothStateChangedEventArgs e)
        {
            // On Android, any state other than powered on cancels the attempt.
            if (e.NewState != BluetoothAdapterState.PoweredOn && DeviceInfo.Platform == DevicePlatform.Android)
            {
                connectCts?.Cancel();
            }
        }

        private bool CanSetPinCode(object obj)
        {
            // An empty or whitespace-only PIN keeps the connect command disabled.
            return !string.IsNullOrWhiteSpace(PinCode);
        }

        private async Task ConnectWithPinCodeAsync()
        {
            // Blocks cancelling the device binding while connecting; the finally block allows it
            // again whatever the outcome.
            CanCancelDeviceBinding = false;

            try
            {
                this.IsConnecting = true;

                // Kept in the field so the sleep and Bluetooth handlers can cancel this exact
                // attempt.
                this.connectCts = new CancellationTokenSource();
                var res = await this.deviceService.ConnectToDeviceAsync(SelectedDevice, pinCode, true, connectCts.Token);

                this.IsConnecting = false;

                switch (res)
                {
                    case ConnectToDeviceResult.Success:
                        await ContinueSetupProcessAsync();
                        break;

                    // A wrong PIN keeps the binding alive so the user can retype; the next PIN
                    // edit clears the flag.
                    case ConnectToDeviceResult.AuthenticationFailed:
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ConnectWithPinCodeAsync: AuthenticationFailed");
                        PinIsInvalid = true;

                        break;

                    case ConnectToDeviceResult.FirmwareNotSupported:
                        await this.dialogService.ShowInfoDialog(
                                this.translationService.Translate("lbl_error_header"),
                                this.translationService.Translate("lbl_firmware_notcompatible"),
                                this.translationService.Translate("bt_okay"),
                                true, true, 0.8);

                        // Binding cancellation is allowed again before CancelDeviceBindingAsync
                        // runs, as in the other failure paths.
                        this.CanCancelDeviceBinding = true;

                        await this.CancelDeviceBindingAsync();
                        break;

                    default:
                        // A cancelled attempt, from app sleep or a Bluetooth change on Android,
                        // ends without the error dialog but still cancels the binding.
                        if (!this.connectCts.IsCancellationRequested)
                        {
                            await this.dialogService.ShowInfoDialog(
                                    this.translationService.Translate("unexpected_connection_error"),
                                    string.Empty,
                                    this.translationService.Translate("bt_okay"), true, true, 0.8);
                        }

                        this.CanCancelDeviceBinding = true;

                        await this.CancelDeviceBindingAsync();
                        break;
                }

                this.connectCts?.Dispose();
                this.connectCts = null;
            }
            catch (Exception e)
            {
                // Any exception is reported to App Center analytics and crash tracking, then
                // handled like an unexpected result: an error dialog, then the binding is
                // cancelled.
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent($"{nameof(ConnectWithPinCodeAsync)} {e.Message}");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);

                this.IsConnecting = false;
                await this.dialogService.ShowInfoDialog(
                        this.translationService.Translate("unexpected_connection_error"),
                        string.Empty,
                        this.translationService.Translate("bt_okay"), true, true, 0.8);

                this.CanCancelDeviceBinding = true;

                await this.CancelDeviceBindingAsync();
            }
            finally
            {
                this.IsConnecting = false;
                this.CanCancelDeviceBinding = true;
            }
        }

        /// <summary>
        /// If the service reports the prosthesis as already defined, the device is stored, a
        /// confirmation dialog is shown and the user goes to training; otherwise setup continues
        /// with configuration.
        /// </summary>
        private async Task ContinueSetupProcessAsync()
        {
            if (await this.deviceService.ProsthesisIsAlreadyDefinedAsync())
            {
                // Stores the service's selected device, not this view model's SelectedDevice.
                await this.deviceService.StoreDeviceInDatabaseAsync(this.deviceService.SelectedDevice);

                await dialogService.ShowInfoDialog(this.translationService.Translate("device_added_explain"),
                                                   string.Empty,
                                                   this.translationService.Translate("bu_start_using_the_app"),
                                                   false, true, 1);

                await this.navigationService.NavigateTo("User Training");
            }
            else
            {
                await this.navigationService.NavigateTo("ProsthesisConfigurationPage");
            }
        }
    }
}
