/*
 * Lets the user drive the prosthetic hand and rotator directly. Button commands start one movement
 * pattern at the fixed speed BUTTON_MOVE_SPEED. Signed slider properties choose between two
 * opposite patterns by the sign of the value, use its magnitude as the speed, and send a stop
 * (NoMovement at speed 0) when the value is zero. The pattern objects are held in fields and
 * shared by buttons and sliders, while power grip is started by its motion id. When the driver
 * initializes, the device-dependent flags are raised again, and on suspend ResetPatternRecognition
 * zeroes every slider and sends NoMovement once more.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight;
using AsyncAwaitBestPractices;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Events;
using BrivaNex.Prosthesis.Hand;
using BrivaNex.Enumerations;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;
using WelmeVel.Core.Helper;
using BrivaNex.MovementPatterns;
using BrivaNex.MovementPatterns.Rotator;
using BrivaNex.MovementPatterns.Hand;

namespace WelmeVel.Core.ViewModels
{
    public class ManualControlViewModel : ReconnectionBaseViewModel
    {
        /// <summary>
        /// Speed passed by every button command; the sliders pass their own value as the speed
        /// instead.
        /// </summary>
        private const int BUTTON_MOVE_SPEED = 1023;
        private readonly IMyonicDeviceService deviceService;
        private readonly ITranslationService translationService;
        private readonly IOBDialogService dialogService;

        /// <summary>
        /// Pattern objects are created once per view model and reused by both the button commands
        /// and the slider setters, so each movement of a given kind goes through the same instance.
        /// </summary>
        private ActiveIndex activeIndex = new ActiveIndex();
        private double activeIndexHandOpenSpeed;

        private ICommand manualActiveIndexMoveCommand;
        private ICommand manualHandOpenMoveCommand;

        private double manualPowerGripHandOpenSpeed;
        private ICommand manualPowerGripMoveCommand;
        private ICommand manualPrecisionCloseMoveCommand;

        private ICommand manualPrecisionOpenMoveCommand;
        private ICommand manualRotationDownMoveCommand;
        private double manualRotationSpeed;
        private ICommand manualRotationUpMoveCommand;
        private ICommand manualTripodGripMoveCommand;

        private OpenHand openHand = new OpenHand();

        private PalmDown palmDown = new PalmDown();
        private PalmUp palmUp = new PalmUp();
        private PrecisionClose precisionClose = new PrecisionClose();
        private PrecisionOpen precisionOpen = new PrecisionOpen();
        private double precisionCloseHandOpenSpeed;
        private double precisionOpenHandOpenSpeed;
        private ICommand resetPatternRecognitionCommand;
        private TripodGrip tripodGrip = new TripodGrip();
        private double tripodGripHandOpenSpeed;

        private ICommand showManualControlInfoDialogCommand;

        public ManualControlViewModel(
            IMyonicDeviceService deviceService,
            INavigationServiceExtension navigationServiceExtension,
            IDispatcherService dispatcherService,
            ITrace trace,
            IOBDialogService dialogService,
            ITranslationService translationService)
            : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.deviceService = deviceService;
            this.dialogService = dialogService;
            this.translationService = translationService;
        }

        #region Properties

        /// <summary>
        /// Signed slider: a positive value opens the hand and a negative one moves the active
        /// index. For example, -300.7 is truncated by the int cast to -300, and PatterMovement then
        /// runs activeIndex at speed 300. Set returns false when the value is unchanged, so a
        /// repeated value sends nothing to the device.
        /// </summary>
        public double ActiveIndexHandOpenSpeed
        {
            get => activeIndexHandOpenSpeed;
            set
            {
                if (!Set<double>(ref activeIndexHandOpenSpeed, value)) return;
                // A setter cannot await, so the movement starts in the background and the setter
                // returns at once; several quick slider changes can therefore overlap.
                PatterMovement(openHand, activeIndex, (int)value).SafeFireAndForget();
            }
        }

        /// <summary>
        /// These flags read the driver on every access, and OnDriverInitialized raises change
        /// notifications for them so bindings read them again.
        /// </summary>
        public bool IsBeBionic => deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand;

        public bool IsRightHand => deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right;

        public bool IsRotationPresent => deviceService.Driver.Prosthesis.Rotator != null;

        public ICommand ManualActiveIndexMoveCommand
        {
            get
            {
                // The command is built lazily on the first get and cached, so every binding
                // receives the same instance. Its canExecute is null, and exceptions go to
                // DebugExceptionHelper.OnException.
                manualActiveIndexMoveCommand = manualActiveIndexMoveCommand ?? new AsyncCommand(async () =>
                {
                    await activeIndex.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                }, null, DebugExceptionHelper.OnException);
                return manualActiveIndexMoveCommand;
            }
        }

        public ICommand ManualHandOpenMoveCommand
        {
            get
            {
                manualHandOpenMoveCommand = manualHandOpenMoveCommand ?? new AsyncCommand(async () =>
                {
                    await openHand.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                }, null, DebugExceptionHelper.OnException);

                return manualHandOpenMoveCommand;
            }
        }

        /// <summary>
        /// Uses ManualPowerGripHandOpenMove rather than PatterMovement because the negative side,
        /// power grip, is started by motion id and has no pattern object.
        /// </summary>
        public double ManualPowerGripHandOpenSpeed
        {
            get => manualPowerGripHandOpenSpeed;
            set
            {
                if (!Set<double>(ref manualPowerGripHandOpenSpeed, value)) return;
                ManualPowerGripHandOpenMove((int) value).SafeFireAndForget();
            }
        }

        public ICommand ManualPowerGripMoveCommand
        {
            get
            {
                manualPowerGripMoveCommand = manualPowerGripMoveCommand ?? new AsyncCommand(async () =>
                {
                    // PowerGrip has no pattern object in this class, so it is started by its motion
                    // id.
                    await MovementPattern.DoMovementByIdAsync(
                        deviceService.Driver,
                        (int) MotionId.PowerGrip,
                        BUTTON_MOVE_SPEED);
                }, null, DebugExceptionHelper.OnException);
                return manualPowerGripMoveCommand;
            }
        }

        public ICommand ManualPrecisionCloseMoveCommand
        {
            get
            {
                manualPrecisionCloseMoveCommand = manualPrecisionCloseMoveCommand ?? new AsyncCommand(async () =>
                {
                    await precisionClose.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                }, null, DebugExceptionHelper.OnException);
                return manualPrecisionCloseMoveCommand;
            }
        }

        public ICommand ManualPrecisionOpenMoveCommand
        {
            get
            {
                manualPrecisionOpenMoveCommand = manualPrecisionOpenMoveCommand ?? new AsyncCommand(async () =>
                {
                    await precisionOpen.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                }, null, DebugExceptionHelper.OnException);
                return manualPrecisionOpenMoveCommand;
            }
        }

        public ICommand ManualRotationDownMoveCommand
        {
            get
            {
                // The pattern depends on the amputation side: a right hand runs palmUp and a left
                // hand palmDown. ManualRotationUpMoveCommand uses the mirrored choice.
                manualRotationDownMoveCommand = manualRotationDownMoveCommand ?? new AsyncCommand(async () =>
                {
                    if (IsRightHand)
                    {
                        await palmUp.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                    }
                    else
                    {
                        await palmDown.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                    }
                }, null, DebugExceptionHelper.OnException);

                return manualRotationDownMoveCommand;
            }
        }

        /// <summary>
        /// A positive value runs the same pattern as ManualRotationDownMoveCommand for that side
        /// (palmUp on a right hand, palmDown on a left), and a negative value runs the opposite
        /// one. Zero stops the movement.
        /// </summary>
        public double ManualRotationSpeed
        {
            get => manualRotationSpeed;
            set
            {
                if (!Set<double>(ref manualRotationSpeed, value)) return;
                if (IsRightHand)
                {
                    PatterMovement(palmUp, palmDown, (int) value).SafeFireAndForget();
                }
                else
                {
                    PatterMovement(palmDown, palmUp, (int) value).SafeFireAndForget();
                }
            }
        }

        public ICommand ManualRotationUpMoveCommand
        {
            get
            {
                manualRotationUpMoveCommand = manualRotationUpMoveCommand ?? new AsyncCommand(async () =>
                {
                    if (IsRightHand)
                    {
                        await palmDown.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                    }
                    else
                    {
                        await palmUp.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                    }
                }, null, DebugExceptionHelper.OnException);

                return manualRotationUpMoveCommand;
            }
        }

        /// <summary>
        /// A plain auto-property with no notification of its own; OnDriverInitialized and
        /// ResetPatternRecognition raise its change explicitly.
        /// </summary>
        public int ManualSpeed { get; set; }

        public ICommand ManualTripodGripMoveCommand
        {
            get
            {
                manualTripodGripMoveCommand = manualTripodGripMoveCommand ?? new AsyncCommand(async () =>
                {
                    await tripodGrip.DoMovementAsync(deviceService.Driver, BUTTON_MOVE_SPEED);
                }, null, DebugExceptionHelper.OnException);

                return manualTripodGripMoveCommand;
            }
        }

        public double PrecisionCloseHandOpenSpeed
        {
            get => precisionCloseHandOpenSpeed;
            set
            {
                if (!Set<double>(ref precisionCloseHandOpenSpeed, value)) return;
                PatterMovement(openHand, precisionClose, (int) value).SafeFireAndForget();
            }
        }

        public double PrecisionOpenHandOpenSpeed
        {
            get => precisionOpenHandOpenSpeed;
            set
            {
                if (!Set<double>(ref precisionOpenHandOpenSpeed, value)) return;
                PatterMovement(openHand, precisionOpen, (int) value).SafeFireAndForget();
            }
        }

        public ICommand ResetPatternRecognitionCommand
        {
            get
            {
                resetPatternRecognitionCommand = resetPatternRecognitionCommand ?? new AsyncCommand(ResetPatternRecognition, null, DebugExceptionHelper.OnException);

                return resetPatternRecognitionCommand;
            }
        }

        public double TripodGripHandOpenSpeed
        {
            get => tripodGripHandOpenSpeed;
            set
            {
                if (!Set<double>(ref tripodGripHandOpenSpeed, value)) return;
                PatterMovement(openHand, tripodGrip, (int) value).SafeFireAndForget();
            }
        }

        public ICommand ShowManualControlInfoDialogCommand
        {
            get
            {
                showManualControlInfoDialogCommand = showManualControlInfoDialogCommand ?? new AsyncCommand(async () =>
                {
                    await dialogService.ShowInfoIconDialog(
                        translationService.Translate("man_hand_control"),
                        translationService.Translate("manual_control_info_text"),
                        translationService.Translate("lbl_HelpCloseButton"),
                        true,
                        true);
                }, null, DebugExceptionHelper.OnException);

                return showManualControlInfoDialogCommand;
            }
        }

        /// <summary>
        /// The explanatory text is chosen by hand type and translated on each read.
        /// </summary>
        public string GetExplanatorytTextForManualControl
        {
            get
            {
                if(IsBeBionic) return translationService.Translate("manual_control_explain_bebionic");
                return translationService.Translate("manual_control_explain");
            }
        }
        public string GetTextForVirtualRow1LeftSide
        {
            get
            {
                if (IsBeBionic) return translationService.Translate("powerslider_txt");
                return translationService.Translate("handClose_txt");
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// The device flags and ManualSpeed are re-raised so that views bound before the driver was
        /// ready read fresh values from it.
        /// </summary>
        protected override void OnDriverInitialized()
        {
            RaisePropertyChanged(() => IsBeBionic);
            RaisePropertyChanged(() => IsRightHand);
            RaisePropertyChanged(() => IsRotationPresent);
            RaisePropertyChanged(() => ManualSpeed);
        }

        /// <summary>
        /// The reset runs on the thread pool without being awaited, so the second log line marks
        /// when OnSuspend returns, not when the reset has finished.
        /// </summary>
        public override void OnSuspend()
        {
            base.OnSuspend();
            trace?.LogLine($"Suspending ManualControlViewModel: {DateTime.Now:hh:mm:ss.fff}");
            Task.Run(async () => { await ResetPatternRecognition(); });
            trace?.LogLine($"Suspended ManualControlViewModel: {DateTime.Now:hh:mm:ss.fff}");
        }

        /// <summary>
        /// Signed dispatch like PatterMovement: a positive value opens the hand and a negative one
        /// starts PowerGrip by id. For example, -512 runs PowerGrip at speed 512. This method
        /// creates a new OpenHand per call instead of using the openHand field.
        /// </summary>
        private async Task ManualPowerGripHandOpenMove(int manualSpeed)
        {
            if (manualSpeed > 0)
            {
                await new OpenHand().DoMovementAsync(deviceService.Driver, manualSpeed);
            }
            else if (manualSpeed < 0)
            {
                await MovementPattern.DoMovementByIdAsync(
                    deviceService.Driver,
                    (int) MotionId.PowerGrip,
                    -manualSpeed);
            }
            else
            {
                await ManualStopMoveAsync();
            }
        }

        /// <summary>
        /// A stop is sent as the NoMovement motion id at speed 0; every zero slider value ends
        /// here.
        /// </summary>
        private async Task ManualStopMoveAsync()
        {
            await MovementPattern.DoMovementByIdAsync(deviceService.Driver, (int) MotionId.NoMovement, 0);
        }

        /// <summary>
        /// A zero value always stops the device, whichever pair of patterns is passed. The
        /// magnitude of a negative value is used as the speed, because the negative pattern
        /// receives -manualSpeed.
        /// </summary>
        private async Task PatterMovement(MovementPattern positiveMovement, MovementPattern negativeMovement, int manualSpeed)
        {
            if (manualSpeed > 0)
            {
                await positiveMovement.DoMovementAsync(deviceService.Driver, manualSpeed);
            }
            else if (manualSpeed < 0)
            {
                await negativeMovement.DoMovementAsync(deviceService.Driver, -manualSpeed);
            }
            else
            {
                await ManualStopMoveAsync();
            }
        }

        /// <summary>
        /// Each slider setter that actually changes from a non-zero value to 0 fires its own stop
        /// in the background. Sliders already at 0 send nothing because Set reports no change.
        /// </summary>
        private async Task<int> ResetPatternRecognition()
        {
            // By default device driver should be already in recognition mode.
            // To be really sure that manual control is disabled, we send the command again.
            ManualSpeed = 0;
            TripodGripHandOpenSpeed = 0;
            ActiveIndexHandOpenSpeed = 0;
            PrecisionCloseHandOpenSpeed = 0;
            PrecisionOpenHandOpenSpeed = 0;
            ManualRotationSpeed = 0;
            ManualPowerGripHandOpenSpeed = 0;
            RaisePropertyChanged(() => ManualSpeed);

            // Returns the error code of this final NoMovement call only. The stops started by the
            // setters above are not awaited, so their results are not reflected here.
            var resultmessage =
                await MovementPattern.DoMovementByIdAsync(deviceService.Driver, (int) MotionId.NoMovement, 0);
            return resultmessage.ErrorCode;
        }
        #endregion
    }
}
