/*
 * Runs the setup page for a newly bound prosthesis. OnResume reads the stored name, electrode
 * count, attached hand and rotator from the driver into bindable properties, and subscribes to
 * electrode, connection and sleep events, which OnSuspend removes again. The user picks side,
 * rotation and terminal device through relay commands. Each of those setters re-checks
 * CanFinishDeviceSetup, so the finish command is enabled only for a valid name with no choice left
 * open. FinishDeviceSetupAsync then writes the choices to the device one awaited step at a time
 * and ends on the user training page, while a disconnect or the app going to sleep cancels the
 * binding.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Enumerations;
using BrivaNex.Prosthesis.Hand;
using BrivaNex.TaskHandling;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Setup page for a newly bound prosthesis: name, amputation side, rotation and terminal device
    /// must all be chosen before setup can finish.
    /// </summary>
    public class ProsthesisConfigurationViewModel : DeviceBindingBaseViewModel
    {
        /// <summary>
        /// Names are padded to this length before they are written to the device.
        /// </summary>
        private const int MAX_CHARS_OF_PROSTHESIS_NAME = 20;
        private const int MIN_CHARS_OF_PROSTHESIS_NAME = 3;

        /// <summary>
        /// These service references are kept from the constructor. deviceService also goes to the
        /// base class, and the Driver reached through it is read on each resume and written during
        /// setup.
        /// </summary>
        private readonly IMyonicDeviceService deviceService;
        private readonly IOBDialogService dialogService;
        private readonly IAppLifeCycleService appLifeCycleService;
        private readonly IDispatcherService dispatcherService;
        private readonly ITranslationService translationService;
        /// <summary>
        /// The command fields start null and are built on first access by their matching property,
        /// so each command is created once and then reused.
        /// </summary>
        private ICommand amputationSideChangedCommand;
        private AsyncCommand finishDeviceSetupCommand;
        private string helperTextProsthesisName;
        /// <summary>
        /// isLeftHandAmputation and isRightHandAmputation are set as a pair by
        /// AmputationSideChangedCommand. Both false means no side has been chosen yet, which keeps
        /// the finish command disabled.
        /// </summary>
        private bool isLeftHandAmputation;
        private bool isRightHandAmputation;
        /// <summary>
        /// The electrode count is for display only. It is filled on resume and by the electrode
        /// event, and CanFinishDeviceSetup does not check it.
        /// </summary>
        private int numberOfElectrodes;
        private string prosthesisName;
        /// <summary>
        /// Written only by ValidateProsthesisName; while true, the finish command stays disabled.
        /// </summary>
        private bool prosthesisNameHasError;
        private ICommand rotationAvailableChangedCommand;
        private ICommand setTerminalDeviceTypeCommand;
        private AsyncCommand showNumberOfElectrodesInfoDialogCommand;
        /// <summary>
        /// canSetTerminalDevice and canSetRotator become false when the device reports that the
        /// matching hardware is attached; OnResume sets both.
        /// </summary>
        private bool canSetTerminalDevice;
        private bool canSetRotator;

        /// <summary>
        /// The constructor only stores services. Subscriptions and device reads wait for OnResume,
        /// so a fresh instance shows default values until it is resumed.
        /// </summary>
        public ProsthesisConfigurationViewModel(
            IAppLifeCycleService appLifeCycleService,
            IDispatcherService dispatcherService,
            ITranslationService translationService,
            IMyonicDeviceService deviceService,
            INavigationServiceExtension navigationServiceExtension,
            IOBNavigationService navigationService,
            ITrace trace,
            IOBDialogService dialogService)
            : base(deviceService, navigationServiceExtension, navigationService, trace, dialogService)
        {
            this.appLifeCycleService = appLifeCycleService;
            this.dispatcherService = dispatcherService;
            this.translationService = translationService;
            this.deviceService = deviceService;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// The ?? keeps the first RelayCommand, so a binding that reads this property again gets
        /// the same instance.
        /// </summary>
        public ICommand AmputationSideChangedCommand => this.amputationSideChangedCommand =
                                                            this.amputationSideChangedCommand ??
                                                            new RelayCommand<AmputationSide>(parameter =>
                                                            {
                                                                // Any value other than Right or Left leaves both
                                                                // flags as they were. For Right or Left both setters
                                                                // run, and each one raises CanExecuteChanged, so the
                                                                // finish command is re-checked twice.
                                                                if (parameter == AmputationSide.Right)
                                                                {
                                                                    this.IsLeftHandAmputation = false;
                                                                    this.IsRightHandAmputation = true;
                                                                }
                                                                else if (parameter == AmputationSide.Left)
                                                                {
                                                                    this.IsLeftHandAmputation = true;
                                                                    this.IsRightHandAmputation = false;
                                                                }
                                                            });

        /// <summary>
        /// CanFinishDeviceSetup is the can-execute check. It is re-queried when the setters and
        /// ValidateProsthesisName call RaiseCanExecuteChanged.
        /// </summary>
        public AsyncCommand FinishDeviceSetupCommand => this.finishDeviceSetupCommand = this.finishDeviceSetupCommand ??
                                                                                        new AsyncCommand(this
                                                                                            .FinishDeviceSetupAsync,
                                                                                                             this
                                                                                                                 .CanFinishDeviceSetup);

        /// <summary>
        /// Holds either the translated error text or, for a name of valid length, the discovered
        /// name of the selected device; only ValidateProsthesisName sets it.
        /// </summary>
        public string HelperTextProsthesisName
        {
            get => this.helperTextProsthesisName;
            set => this.Set(ref this.helperTextProsthesisName, value);
        }

        /// <summary>
        /// Bound by the view; true when OnResume found no digital hand attached.
        /// </summary>
        public bool CanSetTerminalDevice
        {
            get { return this.canSetTerminalDevice; }
            set { Set(ref this.canSetTerminalDevice, value); }
        }

        public bool CanSetRotator
        {
            get { return this.canSetRotator; }
            set { Set(ref this.canSetRotator, value); }
        }

        public bool IsLeftHandAmputation
        {
            get => this.isLeftHandAmputation;
            set
            {
                this.Set(ref this.isLeftHandAmputation, value);
                // Every input of CanFinishDeviceSetup refreshes the command so the finish button
                // follows the current choices.
                this.FinishDeviceSetupCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsRightHandAmputation
        {
            get => this.isRightHandAmputation;
            set
            {
                this.Set(ref this.isRightHandAmputation, value);
                this.FinishDeviceSetupCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Unlike the choice properties, this setter does not refresh the finish command, because
        /// CanFinishDeviceSetup ignores the electrode count.
        /// </summary>
        public int NumberOfElectrodes
        {
            get => this.numberOfElectrodes;
            set => this.Set(ref this.numberOfElectrodes, value);
        }

        public string ProsthesisName
        {
            get => this.prosthesisName;
            set
            {
                this.Set(ref this.prosthesisName, value);
                // Validation runs on every assignment, including the one in OnResume, so a stored
                // name that is too short or contains invalid characters disables finishing right
                // away.
                this.ValidateProsthesisName();
            }
        }

        /// <summary>
        /// The setter does not raise CanExecuteChanged itself; ValidateProsthesisName does that
        /// once at its end.
        /// </summary>
        public bool ProsthesisNameHasError
        {
            get => this.prosthesisNameHasError;
            set => this.Set(ref this.prosthesisNameHasError, value);
        }

        /// <summary>
        /// NotDefined blocks finishing. OnResume picks RotationAvailable when a rotator is
        /// attached.
        /// </summary>
        public RotationState Rotation
        {
            get => this.rotation;
            set
            {
                this.Set(ref this.rotation, value);
                this.FinishDeviceSetupCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The view passes a string, which Enum.TryParse matches case-sensitively against member
        /// names. A numeric string also parses, while text that does not parse leaves Rotation
        /// unchanged.
        /// </summary>
        public ICommand RotationAvailableChangedCommand => this.rotationAvailableChangedCommand =
                                                               this.rotationAvailableChangedCommand ??
                                                               new RelayCommand<string>((string parameter) =>
                                                               {
                                                                   if (Enum.TryParse(parameter,
                                                                                     out RotationState rotationState))
                                                                   {
                                                                       this.Rotation = rotationState;
                                                                   }
                                                               });

        /// <summary>
        /// Parses the string the same way as RotationAvailableChangedCommand, with the target type
        /// TerminalDeviceType taken from the out variable.
        /// </summary>
        public ICommand SetTerminalDeviceTypeCommand => this.setTerminalDeviceTypeCommand =
                                                            this.setTerminalDeviceTypeCommand ??
                                                            new RelayCommand<string>(
                                                                                     (string parameter) =>
                                                                                     {
                                                                                         if (Enum.TryParse(parameter,
                                                                                                           out TerminalDeviceType terminalDevice))
                                                                                         {
                                                                                             this.TerminalDevice = terminalDevice;
                                                                                         }
                                                                                     });

        /// <summary>
        /// Has no can-execute check, so the info dialog can be opened at any time.
        /// </summary>
        public AsyncCommand ShowNumberOfElectrodesInfoDialogCommand =>
            this.showNumberOfElectrodesInfoDialogCommand = this.showNumberOfElectrodesInfoDialogCommand ??
                                                            new AsyncCommand(this
                                                                              .ShowNumberOfElectrodesInfoDialogAsync);

        /// <summary>
        /// Both fields start as NotDefined, so the finish command cannot run before OnResume or the
        /// user sets them.
        /// </summary>
        private TerminalDeviceType terminalDevice = TerminalDeviceType.NotDefined;
        private RotationState rotation = RotationState.NotDefined;

        public TerminalDeviceType TerminalDevice {
            get => this.terminalDevice;
            set
            {
                this.Set(ref this.terminalDevice, value);
                this.FinishDeviceSetupCommand.RaiseCanExecuteChanged();
            }
        }

#region Lifecylce/-management
        /// <summary>
        /// Order: base first, then the hardware flags, the subscriptions, and last the property
        /// assignments, each of which re-checks the finish command.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            // An attached digital hand or rotator is detected by the device, so the user may not
            // override it.
            this.CanSetTerminalDevice = !this.deviceService.Driver.Prosthesis.MyoPlusMaster.IsDigitalHandAttached;
            this.CanSetRotator        = !this.deviceService.Driver.Prosthesis.MyoPlusMaster.IsRotatorAttached;

            // Handlers added here are removed in OnSuspend; subscribing anywhere else would attach
            // them twice after a resume.
            this.deviceService.NumbersOfActiveElectrodesChanged += this.DeviceService_OnNumbersOfActiveElectrodesChanged;
            this.deviceService.Driver.DeviceConnectionStateChanged += this.Driver_OnDeviceConnectionStateChanged;
            this.appLifeCycleService.AppEnteringModeSleep += this.AppLifeCycleService_OnAppEnteringModeSleep;

            this.ProsthesisName    = this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name;
            // This is the starting count only; later changes arrive through
            // DeviceService_OnNumbersOfActiveElectrodesChanged.
            this.NumberOfElectrodes = this.deviceService.Driver.Prosthesis.MyoPlusMaster.NumberOfElectrodes;

            // Without a digital hand the type stays Undefined so the user has to pick one before
            // finishing.
            if (!this.deviceService.Driver.Prosthesis.MyoPlusMaster
                     .IsDigitalHandAttached) // set default terminal device if there is no digital hand attached.
            {
                this.TerminalDevice = TerminalDeviceType.NotDefined;
            }
            else if (this.deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand)
            {
                // With a digital hand attached, the runtime type of ProstheticHand decides:
                // BebionicHand gives Bebionic, and any other hand gives Myobock.
                this.TerminalDevice = TerminalDeviceType.Bebionic;
            }
            else
            {
                this.TerminalDevice = TerminalDeviceType.Myobock;
            }

            // An attached rotator selects rotation; otherwise NotDefined forces the user to
            // choose.
            if (this.deviceService.Driver.Prosthesis.MyoPlusMaster.IsRotatorAttached)
            {
                this.Rotation = RotationState.RotationAvailable;
            }
            else
            {
                this.Rotation = RotationState.NotDefined;
            }
        }

        /// <summary>
        /// When the app enters sleep mode, the binding is abandoned instead of leaving the device
        /// half configured.
        /// </summary>
        private async void AppLifeCycleService_OnAppEnteringModeSleep(object sender, EventArgs e)
        {
            await this.CancelDeviceBindingAsync();
        }

        public override void OnSuspend()
        {
            base.OnSuspend();

            this.deviceService.NumbersOfActiveElectrodesChanged -=
                this.DeviceService_OnNumbersOfActiveElectrodesChanged;
            this.deviceService.Driver.DeviceConnectionStateChanged -= this.Driver_OnDeviceConnectionStateChanged;
            this.appLifeCycleService.AppEnteringModeSleep -= this.AppLifeCycleService_OnAppEnteringModeSleep;
        }
#endregion

        /// <summary>
        /// Example: a valid name, Left chosen, RotationAvailable and Myobock give true. A name with
        /// an error, no side, or any NotDefined gives false. The sender argument is not used.
        /// </summary>
        private bool CanFinishDeviceSetup(object sender)
        {
            return !this.ProsthesisNameHasError &&
                   (this.IsLeftHandAmputation || this.IsRightHandAmputation) &&
                   this.Rotation != RotationState.NotDefined &&
                   this.TerminalDevice != TerminalDeviceType.NotDefined;
        }

        /// <summary>
        /// The value is posted to the UI thread before it is set, because the view binds
        /// NumberOfElectrodes.
        /// </summary>
        private void DeviceService_OnNumbersOfActiveElectrodesChanged(object sender, int numberOfActiveElectrodes)
        {
            this.dispatcherService.InvokeOnUiThread(() => { this.NumberOfElectrodes = numberOfActiveElectrodes; });
        }

        /// <summary>
        /// A disconnect cancels the binding on the UI thread; CanCancelDeviceBinding is set first
        /// so the cancel is allowed to run.
        /// </summary>
        private async void Driver_OnDeviceConnectionStateChanged(VirtualDevice sender,
                                                                 DeviceConnectionState state)
        {
            // Every other connection state is ignored here.
            if (state == DeviceConnectionState.Disconnected)
            {
                this.dispatcherService.InvokeOnUiThread(async () =>
                {
                    this.CanCancelDeviceBinding = true;
                    await this.CancelDeviceBindingAsync();
                });
            }
        }

        /// <summary>
        /// Write order: device record, rotation mapping, terminal device, amputation side, name,
        /// then the configured flag last, so a device is marked configured only after every earlier
        /// write has run.
        /// </summary>
        private async Task FinishDeviceSetupAsync()
        {
            // The selected device is stored in the app database before any write to the
            // prosthesis, so it is already recorded when the later steps run.
            await this.deviceService.StoreDeviceInDatabaseAsync(this.deviceService.SelectedDevice);

            // Each step is awaited before the next one starts, so writes to the device never
            // overlap.
            await this.SetRotationAvailableAsync();

            await this.SetTerminalDeviceTypeAsync();

            await this.SetAmputationSideAsync();

            await this.SetProsthesisNameAsync();

            await this.SetProsthesisIsConfiguredAsync();

            // The dialog is awaited, so the move to user training happens only after the user
            // closes it.
            await DialogServiceExtension.ShowInfoDialog(this.dialogService,
                                                        this.translationService.Translate("device_added_explain"),
                                                        string.Empty,
                                                        this.translationService.Translate("bu_start_using_the_app"),
                                                        false,
                                                        true,
                                                        1d);

            await this.navigationService.NavigateTo("User Training");
        }

        private async Task SetAmputationSideAsync()
        {
            // CanFinishDeviceSetup requires one side to be chosen, so "not left" here means right.
            AmputationSide amputationSide =
                this.IsLeftHandAmputation ? AmputationSide.Left : AmputationSide.Right;

            await this.deviceService.SetAmputationSideAndDefaultMotionMappingAsync(amputationSide, true);
        }

        private async Task SetProsthesisIsConfiguredAsync()
        {
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.ProsthesisIsConfigured =
                true;
            // WriteAsync sends the custom information after the flag is set in memory; it is the
            // last write FinishDeviceSetupAsync makes.
            await this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.WriteAsync();
        }

        private async Task SetProsthesisNameAsync()
        {
            // PadRight fills with spaces up to 20 characters. For example, "Arm1" (4 characters)
            // becomes "Arm1" plus 16 spaces, and a name of exactly 20 characters is left as it is.
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name =
                this.ProsthesisName.PadRight(MAX_CHARS_OF_PROSTHESIS_NAME);

            await this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.WriteAsync();
            // Awaited after the name write, so it runs once the new name is on the device.
            await this.deviceService.UpdateAndStoreCustomDeviceNameAsync();
        }

        private async Task SetRotationAvailableAsync()
        {
            // Any state other than RotationAvailable gives false, and a successful mapping write
            // then sets RotationIsDeactivated to true.
            bool isRotationAvailable = this.Rotation == RotationState.RotationAvailable;

            // The default mapping uses the side already stored on the prosthesis, because
            // SetAmputationSideAsync runs after this.
            var result = await this.deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping
                                   .WriteDefaultMappingAsync(this.deviceService.Driver.Prosthesis.AmputationSide ==
                                                             AmputationSide.Right,
                                                             isRotationAvailable,
                                                             isPermanent: true);
            // The rotation flag is written only if the mapping was written, so the two stay
            // consistent.
            if (result.ResultType == TaskResultType.Success)
            {
                this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation
                    .RotationIsDeactivated = !isRotationAvailable;
                await this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation
                          .WriteAsync();
            }
        }

        private async Task SetTerminalDeviceTypeAsync()
        {
            // Undefined is blocked by CanFinishDeviceSetup, so only the two hand types reach here;
            // the chosen type is still stored in custom information.
            switch (this.TerminalDevice)
            {
                case TerminalDeviceType.Myobock:
                    await this.deviceService.Driver.Prosthesis.InitializeProstheticHandAsync<MyoBockHand>();
                    break;
                case TerminalDeviceType.Bebionic:
                    await this.deviceService.Driver.Prosthesis.InitializeProstheticHandAsync<BebionicHand>();
                    break;
            }

            // Set after the hand object has been initialized, so the custom information and the
            // driver's hand agree on the type.
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.TerminalDeviceType =
                this.TerminalDevice;
            await this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.WriteAsync();
        }

        /// <summary>
        /// Shows a translated title, text and close button; it does not touch the device.
        /// </summary>
        private async Task ShowNumberOfElectrodesInfoDialogAsync()
        {
            await DialogServiceExtension.ShowInfoIconDialog(this.dialogService,
                                                            this.translationService
                                                                .Translate("lbl_number_of_electrodes"),
                                                            this.translationService.Translate("info_number_of_electrodes"),
                                                            this.translationService.Translate("lbl_HelpCloseButton"));
        }

        private void ValidateProsthesisName()
        {
            // Empty, 1 or 2 characters are errors; 3 to 20 are checked for characters; over 20
            // shows the error text and is marked as an error.
            if (this.ProsthesisName.Length == 0)
            {
                this.ProsthesisNameHasError = true;
                var errorText = this.translationService.Translate("invalid_device_name");
                this.HelperTextProsthesisName = errorText;
            }
            else if (3 <= ProsthesisName.Length && ProsthesisName.Length <= MAX_CHARS_OF_PROSTHESIS_NAME)
            {
                // For a name of valid length, the helper text shows the discovered device name
                // even when the character check below then flags an error.
                this.HelperTextProsthesisName = this.deviceService.SelectedDevice.DiscoveredName;

                // Rejects slash, backslash, space and any code point from 0x128 upward.
                var    pattern   = @"[\/\\\ \u0128-\uFFFF]";
                // Example: "Arm 1" contains a space and matches, so it is an error; "Arm-1"
                // matches nothing and passes.
                Regex  regEx    = new Regex(pattern);
                string utfString = prosthesisName;
                bool   valid   = !regEx.IsMatch(utfString);
                this.ProsthesisNameHasError = !valid;
            }
            else
            {
                // Lengths 1 and 2 are too short, over MAX_CHARS_OF_PROSTHESIS_NAME too long.
                this.ProsthesisNameHasError = true;

                var errorText1 = this.translationService.Translate("invalid_device_name");
                this.HelperTextProsthesisName = errorText1;
            }

            // Raised on every path, so the finish button follows the new value of
            // ProsthesisNameHasError.
            this.FinishDeviceSetupCommand.RaiseCanExecuteChanged();
        }
    }
}
