/*
 * Shows and edits the connected prosthesis's clinician settings, and only in the mode checked
 * through IsOtMode; outside that mode, OnResume sends the user to DevicesPage. In that mode it
 * listens for changes in the number of active electrodes and copies side, name, electrode count,
 * terminal device, rotation and Bluetooth name from the device into bindable properties. The base
 * class calls OnDriverInitialized when a driver becomes ready, and the same copy runs again then.
 * The reset command asks for confirmation, then leaves the page, factory resets the device and
 * removes it from the device service.
 */
namespace WelmeVel.Core.ViewModels
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using AsyncAwaitBestPractices.MVVM;

    using WelmeVel.Core.Enumerations;
    using WelmeVel.Core.Helper;
    using WelmeVel.Core.Services.Interfaces;

    using BrivaNex;
    using BrivaNex.Enumerations;

    using MELTAZA.LANLEBEX.Core.Services;
    using MELTAZA.LANLEBEX.Core.Services.Dialogs;
    using MELTAZA.LANLEBEX.Core.Trace;

    using Vienna.Core.Services;

    /// <summary>
    /// The base class receives the shared services for its reconnection handling; this class keeps
    /// its own copies of the ones it uses.
    /// </summary>
    public class ClinicianSettingsViewModel : ReconnectionBaseViewModel
    {
        private readonly IAppStateService appStateService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IOBDialogService dialogService;
        private readonly IOBNavigationService navigationService;
        private readonly ITranslationService translationService;
        private readonly IDispatcherService dispatcherService;
        private readonly IUserManagementService userManagementService;
        private bool isLeftHandAmputation;
        private bool isRightHandAmputation;
        private int numberOfElectrodes;
        private string prosthesisNameEntry;
        private AsyncCommand resetConfigurationCommand;
        private RotationState rotation;
        private ICommand showNumberOfElectrodesInfoDialogCommand;
        private TerminalDeviceType terminalDevice;
        private string bluetoothId;

        public ClinicianSettingsViewModel(IAppStateService appStateService,
                                          IMyonicDeviceService deviceService,
                                          IUserManagementService userManagementService,
                                          IOBNavigationService navigationService,
                                          IOBDialogService dialogService,
                                          ITranslationService translationService,
                                          IDispatcherService dispatcherService,
                                          INavigationServiceExtension navigationServiceExtension,
                                          ITrace trace)
            : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.appStateService = appStateService;
            this.deviceService = deviceService;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.translationService = translationService;
            this.dispatcherService = dispatcherService;
            this.userManagementService = userManagementService;
        }

        public bool IsLeftHandAmputation
        {
            get => this.isLeftHandAmputation;
            private set => this.Set(ref this.isLeftHandAmputation, value);
        }

        public bool IsRightHandAmputation
        {
            get => this.isRightHandAmputation;
            private set => this.Set(ref this.isRightHandAmputation, value);
        }

        public int NumberOfElectrodes
        {
            get => this.numberOfElectrodes;
            set => this.Set(ref this.numberOfElectrodes, value);
        }

        /// <summary>
        /// Read from the device on each access, with surrounding spaces trimmed;
        /// UpdateFromDeviceState copies it into ProsthesisNameEntry, which is the value the user
        /// edits.
        /// </summary>
        public string ProsthesisName => this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name.Trim();

        public string ProsthesisNameEntry
        {
            get => this.prosthesisNameEntry;
            set => this.Set(ref this.prosthesisNameEntry, value);
        }

        public string BluetoothId
        {
            get => this.bluetoothId;
            set => this.Set(ref this.bluetoothId, value);
        }

        public AsyncCommand ResetConfigurationCommand => this.resetConfigurationCommand ??
                                                         (this.resetConfigurationCommand = new AsyncCommand(this.ResetConfigurationAsync, null, DebugExceptionHelper.OnException));

        public RotationState Rotation
        {
            get => this.rotation;
            private set => this.Set(ref this.rotation, value);
        }

        public ICommand ShowNumberOfElectrodesInfoDialogCommand => this.showNumberOfElectrodesInfoDialogCommand ??
                                                                   (this.showNumberOfElectrodesInfoDialogCommand = new AsyncCommand(async () =>
                                                                           {
                                                                               await this.dialogService.ShowInfoIconDialog(
                                                                                   this.translationService.Translate(
                                                                                       "lbl_number_of_electrodes"),
                                                                                   this.translationService.Translate("info_number_of_electrodes"),
                                                                                   this.translationService.Translate("lbl_HelpCloseButton"),
                                                                                   true,
                                                                                   true);
                                                                           },
                                                                           null,
                                                                           DebugExceptionHelper.OnException));

        public TerminalDeviceType TerminalDevice
        {
            get => this.terminalDevice;
            set => this.Set(ref this.terminalDevice, value);
        }

        /// <summary>
        /// The base resume runs first. Outside the mode checked through IsOtMode, the page is left
        /// for DevicesPage without reading any device state; otherwise the electrode handler is
        /// attached before the first copy from the device.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            if (!this.userManagementService.IsOtMode)
            {
                await this.navigationService.NavigateTo("DevicesPage");
            }
            else
            {
                this.deviceService.NumbersOfActiveElectrodesChanged += this.DeviceService_OnNumbersOfActiveElectrodesChanged;
                this.UpdateFromDeviceState();
            }
        }

        /// <summary>
        /// Pulls every displayed setting from the driver and the selected device, so it needs a
        /// connected, initialized driver.
        /// </summary>
        private void UpdateFromDeviceState()
        {
            this.BluetoothId = this.deviceService.SelectedDevice.DiscoveredName;
            // Both side flags are derived separately, so a side that is neither Left nor Right
            // leaves both false.
            this.IsLeftHandAmputation = this.deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Left;
            this.IsRightHandAmputation = this.deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right;
            this.ProsthesisNameEntry = this.ProsthesisName;
            this.NumberOfElectrodes = this.deviceService.Driver.Prosthesis.MyoPlusMaster.NumberOfElectrodes;
            this.TerminalDevice = this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.TerminalDeviceType;
            bool rotationIsDeactivated = this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated;
            // Rotation is shown as Active unless the device's custom information marks it as
            // deactivated.
            this.Rotation = rotationIsDeactivated == true ? RotationState.Inactive : RotationState.Active;
            // Set only raises a change when the value differs, so these three are raised again
            // explicitly to refresh their bindings even when the device values match the previous
            // ones.
            this.RaisePropertyChanged(() => this.Rotation);
            this.RaisePropertyChanged(() => this.TerminalDevice);
            this.RaisePropertyChanged(() => this.NumberOfElectrodes);
        }

        /// <summary>
        /// Runs after a driver becomes initialized, for example after a reconnection, so the page
        /// shows values from the newly initialized driver.
        /// </summary>
        protected override void OnDriverInitialized()
        {
            base.OnDriverInitialized();
            this.UpdateFromDeviceState();
        }

        /// <summary>
        /// The handler is detached whether or not OnResume attached it, since OnResume attaches it
        /// only in the mode checked through IsOtMode.
        /// </summary>
        public override void OnSuspend()
        {
            base.OnSuspend();
            this.deviceService.NumbersOfActiveElectrodesChanged -= this.DeviceService_OnNumbersOfActiveElectrodesChanged;
        }

        /// <summary>
        /// The new count is assigned on the UI thread, so the change notification for
        /// NumberOfElectrodes is raised there.
        /// </summary>
        private void DeviceService_OnNumbersOfActiveElectrodesChanged(object sender, int numberOfActiveElectrodes)
        {
            this.dispatcherService.InvokeOnUiThread(() => { this.NumberOfElectrodes = numberOfActiveElectrodes; });
        }

        /// <summary>
        /// Any dialog result other than Ok, such as cancel, leaves everything unchanged.
        /// </summary>
        private async Task ResetConfigurationAsync()
        {
            var confirmDialogViewModel = new GenericInfoDialogViewModel()
                                         {
                                             CancelButtonText = this.translationService.Translate("bt_cancel"),
                                             OkButtonText = this.translationService.Translate("dialog_bt_reset_config"),
                                             PageTitle = this.translationService.Translate("dialog_title_reset_config"),
                                             TextBlocks = new List<string>
                                                          {
                                                              this.translationService.Translate("msg_reset_config")
                                                          }
                                         };
            var result = await this.dialogService.ShowCustomDialogWithViewModel("GenericInfoDialog", confirmDialogViewModel);
            if (result != DialogResult.Ok)
            {
                return;
            }

            // The page is left before the reset, so this view no longer shows the device while it
            // is cleared.
            await this.navigationService.NavigateTo("DevicesPage");
            // An exception from the factory reset is not caught here; it goes to the command's
            // OnException handler and stops the deletion below.
            await this.deviceService.Driver.FactoryResetAsync();
            try
            {
                // Failure to delete the stored device is ignored, so the command still finishes
                // after a completed factory reset.
                await this.deviceService.DeleteDeviceAsync(this.deviceService.SelectedDevice);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
