/*
 * Backs the device list page: it shows the stored devices, lets the user pick or delete one,
 * starts a scan, and moves on once the selected device is initialized. A scan request runs the
 * platform checks in turn. On iOS that is the Bluetooth permission; on Android it is the scan
 * permission and, where needed, the location provider; the adapter itself comes last. Any check
 * can stop the chain after showing a dialog. When a check sends the user to system settings it
 * sets a flag, and the app-resume handler reads that flag to restart the scan. After a selection,
 * a deletion or a driver state change, the home command's can-execute state is refreshed on the UI
 * thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Model;
using Vienna.Core.Services;
using Xamarin.Essentials;

namespace WelmeVel.Core.ViewModels
{
    public class DevicesViewModel : BaseViewModel
    {
        private readonly IDispatcherService dispatcherService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IUserManagementService userManagementService;
        private readonly ILocationService locationService;
        private readonly IBluetoothPermissionService bluetoothPermissionService;
        private readonly IBluetoothAdapterService bluetoothAdapterService;
        private readonly IOBDialogService dialogService;
        private readonly IOBNavigationService navigationService;
        private readonly IAppLifeCycleService appLifeCycleService;
        /// <summary>
        /// Holds the delete-confirmation text, set anew each time DeleteDeviceAsync runs.
        /// </summary>
        private string message;
        /// <summary>
        /// The delete dialog's button captions are translated once in the constructor and reused on
        /// every delete.
        /// </summary>
        private readonly string dialogNoString;
        private readonly string dialogYesString;
        private readonly ITranslationService translationService;
        private AsyncCommand<ObDevice> selectDeviceCommand;
        private ICommand startDeviceScanCommand;
        /// <summary>
        /// Set just before the user is sent to enable Bluetooth or grant the Bluetooth permission
        /// outside the app; the resume handler reads and clears it to restart the scan.
        /// </summary>
        private bool userIsAboutToEnableBluetooth;
        /// <summary>
        /// Set when the user agrees to open the location provider settings; the resume handler
        /// reads and clears it to restart the scan.
        /// </summary>
        private bool userIsAboutToEnableLocationService;
        private AsyncCommand navigateToHomeCommand;
        private AsyncCommand<ObDevice> deleteDeviceCommand;

        public DevicesViewModel(IDispatcherService dispatcherService,
                                IAppLifeCycleService appLifeCycleService,
                                ITranslationService translationService,
                                IOBDialogService dialogService,
                                IMyonicDeviceService deviceService,
                                IOBNavigationService navigationService,
                                IBluetoothAdapterService bluetoothAdapterService,
                                ITrace trace,
                                IUserManagementService userManagementService,
                                ILocationService locationService,
                                IBluetoothPermissionService bluetoothPermissionService)
            : base(dialogService, trace)
        {
            this.dispatcherService = dispatcherService;
            this.deviceService = deviceService;
            trace?.LogLine($"Constructing DevicesViewModel: {DateTime.Now:hh:mm:ss.fff}");
            this.navigationService = navigationService;
            this.bluetoothAdapterService = bluetoothAdapterService;
            this.dialogService = dialogService;
            this.translationService = translationService;
            this.appLifeCycleService = appLifeCycleService;
            this.userManagementService = userManagementService;
            this.locationService = locationService;
            this.bluetoothPermissionService = bluetoothPermissionService;

            // Both handlers are attached once here rather than in OnResume.
            appLifeCycleService.AppEnteringModeResume += AppLifeCycleService_OnAppEnteringModeResume;
            // The home command's enabled state depends on the selected device being initialized,
            // so it is re-evaluated whenever this state changes.
            this.deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;

            this.dialogYesString = this.translationService.Translate("btn_delete");
            this.dialogNoString = this.translationService.Translate("bt_cancel");

            trace?.LogLine($"Constructed DevicesViewModel: {DateTime.Now:hh:mm:ss.fff}");
        }

        private void DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged(object sender, bool e)
        {
            RaiseCanExecuteChangedOnUiThread(NavigateToHomeCommand);
        }

        /// <summary>
        /// Restarts the scan after the user comes back from settings opened by a precondition
        /// check; if neither flag is set, resuming does nothing here.
        /// </summary>
        private async void AppLifeCycleService_OnAppEnteringModeResume(object sender, EventArgs e)
        {
            if (userIsAboutToEnableBluetooth)
            {
                // Cleared before scanning, so a later resume does not scan again unless a check
                // sets the flag anew.
                userIsAboutToEnableBluetooth = false;
                await StartDeviceScanAsync();
            }

            if (userIsAboutToEnableLocationService)
            {
                userIsAboutToEnableLocationService = false;
                await StartDeviceScanAsync();
            }
        }

        /// <summary>
        /// Returns the service's collection itself, so additions and removals there reach the bound
        /// list.
        /// </summary>
        public ReadOnlyObservableCollection<ObDevice> Devices
        {
            get { return deviceService.StoredDevices; }
        }

        /// <summary>
        /// Created on first access and then reused, so bindings always get the same command
        /// instance.
        /// </summary>
        public AsyncCommand<ObDevice> SelectDeviceCommand =>
            selectDeviceCommand ?? (selectDeviceCommand = new AsyncCommand<ObDevice>(HandleDeviceSelection));

        /// <summary>
        /// Reads through to the device service. Setting it starts the selection flow, which may
        /// show a confirmation dialog before the service's selection changes.
        /// </summary>
        public ObDevice SelectedDevice
        {
            get { return this.deviceService.SelectedDevice; }
            set
            {
                if (value != null)
                {
                    // The returned task is not awaited, so the setter returns while a confirmation
                    // dialog may still be open. HandleDeviceSelection refreshes the home command
                    // again once the selection is set.
                    HandleDeviceSelection(value);
                }

                // Runs even for null, so clearing the binding also re-evaluates the home command.
                this.RaiseCanExecuteChangedOnUiThread(NavigateToHomeCommand);
            }
        }

        public override async void OnResume()
        {
            trace?.LogLine($"Resuming DevicesViewModel: {DateTime.Now:hh:mm:ss.fff}");
            trace?.LogLine($"Resumed DevicesViewModel: {DateTime.Now:hh:mm:ss.fff}");
        }

        public override void OnSuspend()
        {
            trace?.LogLine($"Suspending DevicesViewModel: {DateTime.Now:hh:mm:ss.fff}");
            // Hides a loader still showing, such as the one shown during a delete, when the page
            // is left.
            HideLoader();
            trace?.LogLine($"Suspended DevicesViewModel: {DateTime.Now:hh:mm:ss.fff}");
        }

        /// <summary>
        /// Choosing the device that is already selected does nothing. Switching away from an
        /// existing selection asks for confirmation first, and Cancel keeps the old device.
        /// Example: with A selected, choosing B shows the dialog, while choosing A again returns at
        /// once.
        /// </summary>
        private async Task HandleDeviceSelection(ObDevice device)
        {
            if (this.deviceService.SelectedDevice == device)
            {
                return;
            }

            if (this.SelectedDevice != null)
            {
                if (await dialogService.ShowConfirmDialog(this.translationService.Translate("connection_confirmation_dialog_title"),
                                                          null,
                                                          this.translationService.Translate("connection_confirmation_dialog_button"),
                                                          this.translationService.Translate("bt_cancel"),
                                                          shouldEnableCancelButton: true) == DialogResult.Cancel)
                {
                    return;
                }
            }

            await deviceService.SetSelectedDevice(device);
            // Refreshed only after the service has stored the new selection, because
            // CanStartApplication reads it from there.
            RaiseCanExecuteChangedOnUiThread(NavigateToHomeCommand);
        }

        /// <summary>
        /// Exceptions thrown by the scan flow go to DebugExceptionHelper.OnException instead of
        /// leaving the command.
        /// </summary>
        public ICommand StartDeviceScanCommand => startDeviceScanCommand ??
                                                  (startDeviceScanCommand = new AsyncCommand(StartDeviceScanAsync, onException: DebugExceptionHelper.OnException));

        /// <summary>
        /// Navigates to the scan page only when every precondition passes and the adapter is on at
        /// that moment.
        /// </summary>
        private async Task StartDeviceScanAsync()
        {
            if (!await CheckPreConditionsForScanningAsync())
            {
                return;
            }

            // Checked again because CheckIfBluetoothServiceIsEnabledAsync returns true on the
            // location-service path after only asking for the adapter to be enabled, so the
            // adapter may still be off here.
            if (this.bluetoothAdapterService.IsEnabled)
            {
                await this.navigationService.NavigateTo("ScanForDevicesPage");
            }
        }

        /// <summary>
        /// Returns true at once if the adapter is on. Otherwise it shows an explanatory dialog and
        /// treats any result other than the enum's default as consent, which also arms the
        /// Bluetooth resume flag. It then either returns the result of the service's enable dialog
        /// or, where location services are needed, requests enabling and returns true without
        /// waiting for the adapter.
        /// </summary>
        private async Task<bool> CheckIfBluetoothServiceIsEnabledAsync()
        {
            if (!this.bluetoothAdapterService.IsEnabled)
            {
                var result = await dialogService.ShowImageInfoDialog(
                                 translationService.Translate("msg_show_enable_bluetooth_title"),
                                 translationService.Translate("msg_show_enable_bluetooth"),
                                 translationService.Translate("btn_turn_bluetooth_on"),
                                 translationService.Translate("bt_cancel"),
                                 "Bluetooth_FM_Black.png");

                if (result != default(DialogResult))
                {
                    this.userIsAboutToEnableBluetooth = true;

                    if (!bluetoothAdapterService.IsLocationServiceNeeded)
                    {
                        return await deviceService.ShowBluetoothEnableDialogAsync();
                    }

                    await this.deviceService.EnableBluetoothAdapterAsync();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Passed as a callback to RequestScanPermissionAsync; shows the denied-permission
        /// explanation and yields true only for the affirmative result.
        /// </summary>
        private async Task<bool> PermissionNeededDialogCallback()
        {
            var result = await dialogService.ShowConfirmDialog(
                             translationService.Translate("lbl_head_permissions_msg"),
                             new System.Collections.Generic.List<string>()
                                 {
                                     translationService.Translate("lbl_message_definitely_denied_permission_line1"),
                                     translationService.Translate("lbl_message_definitely_denied_permission_line2"),
                                     translationService.Translate("lbl_message_definitely_denied_permission_line3")
                                 },
                             translationService.Translate("bt_okay"),
                             translationService.Translate("bt_cancel"),
                             true);

            if (result == DialogResult.Affirmative)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true at once when scan permission is present. Otherwise the explanation depends
        /// on the platform's needs: three location-permission lines when location services are
        /// needed, two scan-permission lines when not. Declining the dialog, or being refused the
        /// permission, returns false.
        /// </summary>
        private async Task<bool> CheckIfScanPermissionIsGivenAsync()
        {
            if (!bluetoothAdapterService.HasScanPermission)
            {
                DialogResult result = DialogResult.Cancel;

                var message = new System.Collections.Generic.List<string>()
                                   {
                                       this.translationService.Translate("lbl_message_location_permission_msg_line1"),
                                       this.translationService.Translate("lbl_message_location_permission_msg_line2"),
                                       this.translationService.Translate("lbl_message_location_permission_msg_line3")
                                   };

                if (!bluetoothAdapterService.IsLocationServiceNeeded)
                {
                    message = new System.Collections.Generic.List<string>()
                                   {
                                       this.translationService.Translate("lbl_message_scan_permission_msg_line1"),
                                       this.translationService.Translate("lbl_message_scan_permission_msg_line2")
                                   };
                }

                result = await dialogService.ShowConfirmDialog(
                             translationService.Translate("lbl_head_permissions_msg"),
                             message,
                             translationService.Translate("bt_okay"),
                             translationService.Translate("bt_cancel"),
                             true);

                if (result == DialogResult.Affirmative)
                {
                    var permissionIsGranted =
                        await this.bluetoothAdapterService.RequestScanPermissionAsync(PermissionNeededDialogCallback);

                    if (!permissionIsGranted)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false whenever the location provider is off, even if the user agrees to open the
        /// settings. The scan then restarts from the resume handler when it sees the flag set here.
        /// </summary>
        private async Task<bool> CheckIfLocationProviderIsEnabled()
        {
            if (!this.locationService.IsLocationProviderEnabled())
            {
                var result = await dialogService.ShowConfirmDialog(
                                 translationService.Translate("lbl_head_location_service_disabled"),
                                 new System.Collections.Generic.List<string>()
                                     {
                                         translationService.Translate("lbl_message_location_service_disabled")
                                     },
                                 translationService.Translate("bt_okay"),
                                 translationService.Translate("bt_cancel"),
                                 true);

                if (result == DialogResult.Affirmative)
                {
                    this.userIsAboutToEnableLocationService = true;
                    this.locationService.OpenLocationProviderSettings();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing Bluetooth permission always stops this scan attempt. If the user agrees, the
        /// app settings open and the Bluetooth resume flag is armed, so the scan restarts when the
        /// user returns.
        /// </summary>
        private async Task<bool> CheckForBluetoothPermissionAsync()
        {
            if (!bluetoothPermissionService.HasBluetoothPermission())
            {
                var result = await dialogService.ShowConfirmDialog(
                                 translationService.Translate("lbl_head_permissions_msg"),
                                 new System.Collections.Generic.List<string>()
                                     {
                                         translationService.Translate("lbl_message_bluetooth_permission_not_given")
                                     },
                                 translationService.Translate("bt_okay"),
                                 translationService.Translate("bt_cancel"),
                                 true);

                if (result == DialogResult.Affirmative)
                {
                    this.userIsAboutToEnableBluetooth = true;
                    await this.bluetoothPermissionService.OpenAppSettings();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, so a later dialog never
        /// appears while an earlier problem is open. Example: on Android with scan permission
        /// granted but location needed and disabled, the chain stops at the location check and
        /// never reaches the adapter check.
        /// </summary>
        private async Task<bool> CheckPreConditionsForScanningAsync()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var bluetoothPermissionIsOk = await CheckForBluetoothPermissionAsync();

                if (!bluetoothPermissionIsOk)
                {
                    return false;
                }
            }

            // Location checks apply only on Android, and only when the adapter service reports
            // that scanning needs location services.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var scanPermissionIsOk = await CheckIfScanPermissionIsGivenAsync();

                if (!scanPermissionIsOk)
                {
                    return false;
                }

                if (bluetoothAdapterService.IsLocationServiceNeeded)
                {
                    var locationProviderIsEnabled = await CheckIfLocationProviderIsEnabled();

                    if (!locationProviderIsEnabled)
                    {
                        return false;
                    }
                }
            }

            // Runs on every platform, including one that matches neither branch above.
            var bluetoothServiceIsEnabled = await CheckIfBluetoothServiceIsEnabledAsync();
            if (!bluetoothServiceIsEnabled)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// CanStartApplication gates execution, so the command's enabled state changes only when
        /// RaiseCanExecuteChangedOnUiThread asks it to re-evaluate.
        /// </summary>
        public AsyncCommand NavigateToHomeCommand => navigateToHomeCommand ?? (navigateToHomeCommand = new AsyncCommand(NavigateToHomeAsync, CanStartApplication, onException: DebugExceptionHelper.OnException));

        /// <summary>
        /// True only when a device is selected and that device reports itself initialized; the
        /// sender argument is ignored.
        /// </summary>
        private bool CanStartApplication(object sender)
        {
            return this.deviceService.SelectedDevice != null && this.deviceService.SelectedDevice.IsInitialized;
        }

        private async Task NavigateToHomeAsync()
        {
            // In OT mode, a prosthesis with no stored recordings is sent to configuration first;
            // in every other case the user goes to training.
            if (!this.deviceService.Driver.Prosthesis.MyoPlusMaster.RecordingsDoExist && userManagementService.IsOtMode)
            {
                await this.navigationService.NavigateTo("Prosthesis configuration");
            }
            else
            {
                await this.navigationService.NavigateTo("User Training");
            }
        }

        /// <summary>
        /// Asks for confirmation with the cached delete and cancel captions; nothing happens unless
        /// the affirmative result comes back.
        /// </summary>
        private async Task DeleteDeviceAsync(ObDevice device)
        {
            message = this.translationService.Translate("action_connections_delete_device");

            if (await this.dialogService.ShowConfirmDialog(message, null, this.dialogYesString,
                this.dialogNoString, shouldEnableCancelButton: true) == DialogResult.Affirmative)
            {
                ShowLoader();
                // A failing delete is only logged, so the loader is still hidden and the home
                // command refreshed afterwards.
                try
                {
                    await deviceService.DeleteDeviceAsync(device);
                }
                catch (Exception ex)
                {
                    trace.LogInfo($"{nameof(DevicesViewModel)}: DeviceDelete failed! {ex.Message}");
                }
                HideLoader();
                // Refreshed because the delete may affect the selected device that
                // CanStartApplication reads.
                this.RaiseCanExecuteChangedOnUiThread(NavigateToHomeCommand);
            }
        }

        /// <summary>
        /// Built once on first access; exceptions from the delete flow that this method does not
        /// catch go to DebugExceptionHelper.OnException.
        /// </summary>
        public AsyncCommand<ObDevice> DeleteDeviceCommand => deleteDeviceCommand ?? (deleteDeviceCommand = new AsyncCommand<ObDevice>(DeleteDeviceAsync, onException: DebugExceptionHelper.OnException));
    }
}
