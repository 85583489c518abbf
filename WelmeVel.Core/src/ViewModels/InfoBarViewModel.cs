using System;
using System.Threading;
using System.Threading.Tasks;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Prosthesis.Hand;
using Vienna.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// The ViewModel of the InfoBar page.
    /// </summary>
    public class InfoBarViewModel : BaseViewModel
    {
        #region Members

        /// <summary>
        /// The key of the translation for the header involving "{0} error(s)".
        /// </summary>
        const string RESX_KEY_ERROR_HEADER = "lbl_error_header";

        /// <summary>
        /// The key of the translation for the issue that there is a software error.
        /// </summary>
        const string RESX_KEY_ERROR_SOFTWARE_ERROR = "lbl_error_software_error";

        /// <summary>
        /// The key of the lbl_warning_header
        /// </summary>
        const string RESX_KEY_WARNING_HEADER = "lbl_warning_header";

        /// <summary>
        /// The key of the warning "The electrodes are invalid or missing. Please check the socket!".
        /// </summary>
        const string RESX_KEY_WARNING_ELECTRODE_MISSING = "lbl_warning_electrode_missing";

        /// <summary>
        /// The tey of the warning "You are not connected to the proper terminal device".
        /// </summary>
        const string RESX_KEY_WARNING_INVALID_TERMINAL = "lbl_warning_no_terminal_device";

        /// <summary>
        /// The key of the warning that no trained classifier is stored permanently.
        /// </summary>
        const string RESX_KEY_WARNING_NO_PERMANENT_CLASSIFIER = "lbl_warning_no_trained_classifier_permanent";

        /// <summary>
        /// The key of the warning "Check the compatibility issue to use activate the bebionic hand"
        /// </summary>
        const string RESX_KEY_WARNING_INCOMPATIBILITY = "lbl_warning_compatibility_issue";

        /// <summary>
        /// The key of the warning that the rotation unit is missing although it is configured.
        /// </summary>
        const string RESX_KEY_WARNING_ROTATIONUNIT_MISSING = "lbl_warning_no_rotation_although_configured";

        /// <summary>
        /// Reads every status flag through Driver.Prosthesis.MyoPlusMaster on each poll, so the bar
        /// shows the device state as of the last tick.
        /// </summary>
        readonly IMyonicDeviceService deviceService;
        readonly ITranslationService translationService;

        /// <summary>
        /// Non-null only while a polling loop runs. StartUpdatingInfoBar uses it as a guard against
        /// a second loop, and StopUpdatingInfoBar cancels it and clears it.
        /// </summary>
        CancellationTokenSource updatingInfoBarCancellationTokenSource = null;

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        public bool HasErrors
        {
            get
            {
                // The only error source is an embedded software error. When it is set, HasWarnings
                // is not evaluated by UpdateInfoBar, so errors hide all warnings.
                return deviceService.Driver.Prosthesis.MyoPlusMaster.HasEmbeddedSoftwareErrors /* Myo+ software error */;
            }
        }

        bool HasSoftwareError
        {
            get
            {
                return
                    deviceService.Driver.Prosthesis.MyoPlusMaster.HasEmbeddedSoftwareErrors;
            }
        }

        bool IsElectrodeMissing
        {
            get
            {
                return deviceService.Driver.Prosthesis.MyoPlusMaster.IsElectrodesMissing;
            }
        }

        bool MissingPermanentClassifier
        {
            get
            {
                return !deviceService.Driver.Prosthesis.MyoPlusMaster.IsClassifierSaved;
            }
        }

        bool MissingRotationUnit
        {
            get
            {
                return !deviceService.Driver.Prosthesis.MyoPlusMaster.IsRotatorAttached;
            }
        }

        bool IsNotDigitalHandAttached
        {
            get
            {
                return !deviceService.Driver.Prosthesis.MyoPlusMaster.IsDigitalHandAttached;
            }
        }

        bool IsBebionicHandIncompatible
        {
            get
            {
                // Incompatibility only counts while a digital hand is attached and the prosthetic
                // hand is a BebionicHand. Any other hand type yields false.
                if (deviceService.Driver.Prosthesis.MyoPlusMaster.IsDigitalHandAttached)
                {
                    if (deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand bebionicHand)
                    {
                        return !bebionicHand.IsCompatible;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has warnings.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has warnings; otherwise, <c>false</c>.
        /// </value>
        public bool HasWarnings
        {
            get
            {
                // This condition has to match the warning branches in UpdateInfoBar. Otherwise the
                // bar can be shown with a header count of 0 or can miss a warning.
                return
                    IsNotDigitalHandAttached ||
                    IsElectrodeMissing /* Electrode(s) missing or wrong */ ||
                    MissingPermanentClassifier /* Classifier missing */ ||
                    IsBebionicHandIncompatible /* bebionic hand not compatible */ ||
                    (MissingRotationUnit && !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated) /* RotationUnit missing */ ||
                    !deviceService.Driver.Prosthesis.MyoPlusMaster.BasicSet.IsCompleted /* No classifier at all available */
                    ;
            }
        }

        /// <summary>
        /// Gets the errors header.
        /// </summary>
        /// <value>
        /// The errors header.
        /// </value>
        public string ErrorsHeader { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the errors text.
        /// </summary>
        /// <value>
        /// The errors text.
        /// </value>
        public string ErrorsText { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the warnings header.
        /// </summary>
        /// <value>
        /// The warnings header.
        /// </value>
        public string WarningsHeader { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the warnings text.
        /// </summary>
        /// <value>
        /// The warnings text.
        /// </value>
        public string WarningsText { get; private set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether [display information bar].
        /// </summary>
        /// <value>
        /// <c>true</c> if [display information bar]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayInfoBar { get; set; }

        readonly IDispatcherService dispatcherService;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoBarViewModel" /> class.
        /// </summary>
        /// <param name="deviceService">The device service.</param>
        /// <param name="translationService">The translation service.</param>
        /// <param name="trace">The trace.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="dispatcherService">The dispatcher service.</param>
        public InfoBarViewModel(IMyonicDeviceService deviceService, ITranslationService translationService, ITrace trace, IOBDialogService dialogService, IDispatcherService dispatcherService) : base(dialogService, trace)
        {
            this.deviceService = deviceService;
            this.translationService = translationService;
            this.dispatcherService = dispatcherService;
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Called when [resume].
        /// </summary>
        public override void OnResume()
        {
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;

            StartUpdatingInfoBar();
        }

        void StartUpdatingInfoBar()
        {
            // Already polling. OnResume and the state-changed event can both call this, and the
            // guard keeps it to a single loop.
            if (updatingInfoBarCancellationTokenSource != null)
            {
                return;
            }

            updatingInfoBarCancellationTokenSource = new CancellationTokenSource();

            // The returned task is not awaited, so the loop runs in the background until the token
            // is cancelled.
            UpdateInfoBarTask(updatingInfoBarCancellationTokenSource.Token);
        }

        void StopUpdatingInfoBar()
        {
            if (updatingInfoBarCancellationTokenSource != null)
            {
                // Cancelling the delay ends the loop with a TaskCanceledException inside the
                // unobserved task. Clearing the field lets the next OnResume start a fresh loop.
                updatingInfoBarCancellationTokenSource.Cancel();
                updatingInfoBarCancellationTokenSource = null;
            }
        }

        Task UpdateInfoBarTask(CancellationToken token)
        {
            return Task.Run(
                async () =>
                {
                    // Updates once straight away, then every 1000 ms. The first display therefore
                    // does not wait a full second.
                    while (!token.IsCancellationRequested)
                    {
                        UpdateInfoBar();

                        /* Wait 1 second before the next update */
                        await Task.Delay(1000, token);
                    }
                },
                token);
        }

        /// <summary>
        /// Called when [suspend].
        /// </summary>
        public override void OnSuspend()
        {
            StopUpdatingInfoBar();

            // Unsubscribing after stopping prevents a late state-change event from restarting
            // polling while the page is suspended.
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged -= DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;
        }

        #endregion

        #region Implementation

        void UpdateInfoBar()
        {
            // Skips the update while offline or before the driver is initialized, so the device
            // flags are not read in that state. The previous texts and DisplayInfoBar stay as they
            // were.
            if (!deviceService.AppIsOnlineAndDriverIsInitialized)
            {
                return;
            }

            // The bound properties are reset and rebuilt on the UI thread, so the view never sees
            // a half-built text.
            dispatcherService.InvokeOnUiThread(() =>
            {
                const string bullet = "• ";

                ErrorsHeader = string.Empty;
                ErrorsText = string.Empty;

                WarningsHeader = string.Empty;
                WarningsText = string.Empty;

                // Errors and warnings are exclusive. If any error exists, only the error header
                // and text are filled.
                if (HasErrors)
                {
                    if (HasSoftwareError)
                    {
                        // The text is always empty at this point, but the separator check keeps
                        // the pattern ready for more error lines.
                        if (ErrorsText.Length > 0)
                        {
                            ErrorsText += Environment.NewLine;
                        }

                        ErrorsText += translationService.Translate(RESX_KEY_ERROR_SOFTWARE_ERROR);
                    }

                    ErrorsHeader = translationService.Translate(RESX_KEY_ERROR_HEADER);
                }
                else if (HasWarnings)
                {
                    // Counts the bullet lines for the header, e.g. electrode missing plus no
                    // terminal device gives warnings = 2 for the format placeholder.
                    byte warnings = 0;

                    if (IsElectrodeMissing)
                    {
                        warnings++;

                        if (WarningsText.Length > 0)
                        {
                            WarningsText += Environment.NewLine;
                        }

                        WarningsText += bullet;
                        WarningsText += translationService.Translate(RESX_KEY_WARNING_ELECTRODE_MISSING);
                    }

                    if (IsNotDigitalHandAttached)
                    {
                        warnings++;

                        if (WarningsText.Length > 0)
                        {
                            WarningsText += Environment.NewLine;
                        }

                        WarningsText += bullet;
                        WarningsText += translationService.Translate(RESX_KEY_WARNING_INVALID_TERMINAL);
                    }

                    // A missing saved classifier and an incomplete basic set share one message, so
                    // they add only one to the count.
                    if (MissingPermanentClassifier || !deviceService.Driver.Prosthesis.MyoPlusMaster.BasicSet.IsCompleted)
                    {
                        warnings++;

                        if (WarningsText.Length > 0)
                        {
                            WarningsText += Environment.NewLine;
                        }

                        WarningsText += bullet;
                        WarningsText += translationService.Translate(RESX_KEY_WARNING_NO_PERMANENT_CLASSIFIER);
                    }

                    if (IsBebionicHandIncompatible)
                    {
                        warnings++;

                        if (WarningsText.Length > 0)
                        {
                            WarningsText += Environment.NewLine;
                        }

                        WarningsText += bullet;
                        WarningsText += translationService.Translate(RESX_KEY_WARNING_INCOMPATIBILITY);
                    }

                    // A missing rotation unit is only a warning when rotation is not deactivated
                    // in the device's custom information.
                    if(MissingRotationUnit && !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated)
                    {
                        warnings++;

                        if (WarningsText.Length > 0)
                        {
                            WarningsText += Environment.NewLine;
                        }

                        WarningsText += bullet;
                        WarningsText += translationService.Translate(RESX_KEY_WARNING_ROTATIONUNIT_MISSING);
                    }

                    // The translated header must contain a {0} placeholder for the count. Without
                    // it, string.Format drops the number.
                    WarningsHeader = string.Format(translationService.Translate(RESX_KEY_WARNING_HEADER), warnings);
                }

                // Only DisplayInfoBar raises a change notification. The header and text properties
                // are not announced individually here.
                DisplayInfoBar = HasErrors || HasWarnings;

                RaisePropertyChanged(() => DisplayInfoBar);
            });
        }

        void DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged(object sender, bool e)
        {
            StartUpdatingInfoBar();
        }

        #endregion
    }
}
