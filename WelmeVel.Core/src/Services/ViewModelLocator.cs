/*
 * Exposes each screen and dialog view model as a property backed by the MvvmLight SimpleIoc
 * default container. The constructor registers the view model types, and each getter resolves its
 * type from that container when read. Because SimpleIoc.Default is process-wide, the registrations
 * and the created instances are shared with any other code using it rather than owned by this
 * locator. Every getter has a matching Register call and every Register call has a getter, so
 * adding a view model takes both.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Localization;

namespace WelmeVel.Core.Services
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Register&lt;T&gt;() without a factory or key registers the concrete class and defers
        /// construction until the first GetInstance, so no view model is built here; each one's
        /// constructor parameters are resolved from the same container when it is first requested.
        /// </summary>
        public ViewModelLocator()
        {
            // Because nothing is constructed here, the order of these calls does not set the order
            // in which view models are created; that follows the order of first property reads.
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<ImprintInfoViewModel>();
            SimpleIoc.Default.Register<OpenSourceLicensesViewModel>();
            SimpleIoc.Default.Register<UserCalibrationOverviewViewModel>();
            // Dialog view models are registered the same way as full screens, so each dialog type
            // also gets one shared instance rather than a new one per dialog shown.
            SimpleIoc.Default.Register<CountdownTimerDialogViewModel>();
            SimpleIoc.Default.Register<BraceModeViewModel>();
            SimpleIoc.Default.Register<ClinicianSettingsViewModel>();
            SimpleIoc.Default.Register<DevicesViewModel>();
            SimpleIoc.Default.Register<ManualControlViewModel>();
            SimpleIoc.Default.Register<MovementQualityViewModel>();
            SimpleIoc.Default.Register<OTCalibrationViewModel>();
            SimpleIoc.Default.Register<OTCalibrationOverviewViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            SimpleIoc.Default.Register<TrainingViewModel>();
            SimpleIoc.Default.Register<UserCalibrationViewModel>();
            SimpleIoc.Default.Register<InfoBarViewModel>();
            SimpleIoc.Default.Register<EvaluateMovementPatternsViewModel>();
            SimpleIoc.Default.Register<SignUpViewModel>();
            SimpleIoc.Default.Register<MyEvvodorLoginViewModel>();
            SimpleIoc.Default.Register<AccountManagementViewModel>();
            SimpleIoc.Default.Register<OrganisationConsentViewModel>();
            SimpleIoc.Default.Register<AccountSettingsViewModel>();
            SimpleIoc.Default.Register<GenericConsentViewModel>();
            SimpleIoc.Default.Register<MyEvvodorReminderDialogViewModel>();
            SimpleIoc.Default.Register<DeleteAccountViewModel>();
            SimpleIoc.Default.Register<MyEvvodorReminderOTDialogViewModel>();
            SimpleIoc.Default.Register<WebApiViewModelBase>();
            SimpleIoc.Default.Register<UserStatisticsViewModel>();
            SimpleIoc.Default.Register<TestInterfaceViewModel>();
            SimpleIoc.Default.Register<DataTestViewModel>();
            SimpleIoc.Default.Register<PauseTimeDialogViewModel>();
            SimpleIoc.Default.Register<GenericTutorialViewModel>();
            SimpleIoc.Default.Register<GenericTutorialConnectViewModel>();
            SimpleIoc.Default.Register<ScanForDevicesViewModel>();
            SimpleIoc.Default.Register<EnterPinCodeViewModel>();
            SimpleIoc.Default.Register<ReconnectionViewModel>();
            SimpleIoc.Default.Register<AcceptEulaViewModel>();
            SimpleIoc.Default.Register<SelectCountryViewModel>();
            SimpleIoc.Default.Register<ProsthesisConfigurationViewModel>();
            SimpleIoc.Default.Register<ForgotPasswordViewModel>();
        }

        /// <summary>
        /// GetInstance&lt;T&gt;() without a key returns the container's default instance, creating
        /// it on the first call and returning that same object afterwards, so every read of this
        /// property, from any locator, shares one view model and its state.
        /// </summary>
        public BraceModeViewModel BraceModeViewModel => SimpleIoc.Default.GetInstance<BraceModeViewModel>();

        public ClinicianSettingsViewModel ClinicianSettingsViewModel =>
            SimpleIoc.Default.GetInstance<ClinicianSettingsViewModel>();

        public CountdownTimerDialogViewModel CountdownTimerDialogViewModel =>
            SimpleIoc.Default.GetInstance<CountdownTimerDialogViewModel>();

        /// <summary>
        /// The first read of this or any getter runs the view model's constructor and resolves its
        /// dependencies, so a dependency that cannot be resolved surfaces at that read, not in the
        /// locator constructor.
        /// </summary>
        public DevicesViewModel DevicesViewModel => SimpleIoc.Default.GetInstance<DevicesViewModel>();

        public EnterPinCodeViewModel EnterPinCodeViewModel => SimpleIoc.Default.GetInstance<EnterPinCodeViewModel>();
        public ScanForDevicesViewModel ScanForDevicesViewModel => SimpleIoc.Default.GetInstance<ScanForDevicesViewModel>();

        public ImprintInfoViewModel ImprintInfoViewModel => SimpleIoc.Default.GetInstance<ImprintInfoViewModel>();

        public InfoBarViewModel InfoBarViewModel => SimpleIoc.Default.GetInstance<InfoBarViewModel>();

        /// <summary>
        /// Since the instance is cached, state left on LoginViewModel by an earlier read is still
        /// present on the next one.
        /// </summary>
        public LoginViewModel LoginViewModel => SimpleIoc.Default.GetInstance<LoginViewModel>();

        public ManualControlViewModel ManualControlViewModel => SimpleIoc.Default.GetInstance<ManualControlViewModel>();

        public MovementQualityViewModel MovementQualityViewModel =>
            SimpleIoc.Default.GetInstance<MovementQualityViewModel>();

        public OpenSourceLicensesViewModel OpenSourceLicensesViewModel =>
            SimpleIoc.Default.GetInstance<OpenSourceLicensesViewModel>();

        public OTCalibrationOverviewViewModel OTCalibrationOverviewViewModel =>
            SimpleIoc.Default.GetInstance<OTCalibrationOverviewViewModel>();

        public OTCalibrationViewModel OTCalibrationViewModel => SimpleIoc.Default.GetInstance<OTCalibrationViewModel>();

        public ProsthesisConfigurationViewModel ProsthesisConfigurationViewModel =>
            SimpleIoc.Default.GetInstance<ProsthesisConfigurationViewModel>();

        public SettingsViewModel SettingsViewModel => SimpleIoc.Default.GetInstance<SettingsViewModel>();

        public TrainingViewModel TrainingViewModel => SimpleIoc.Default.GetInstance<TrainingViewModel>();

        public UserCalibrationOverviewViewModel UserCalibrationOverviewViewModel =>
            SimpleIoc.Default.GetInstance<UserCalibrationOverviewViewModel>();

        public UserCalibrationViewModel UserCalibrationViewModel =>
            SimpleIoc.Default.GetInstance<UserCalibrationViewModel>();

        public EvaluateMovementPatternsViewModel EvaluateMovementPatternsViewModel =>
            SimpleIoc.Default.GetInstance<EvaluateMovementPatternsViewModel>();

        public SignUpViewModel SignUpViewModel => SimpleIoc.Default.GetInstance<SignUpViewModel>();

        public MyEvvodorLoginViewModel MyEvvodorLoginViewModel =>
            SimpleIoc.Default.GetInstance<MyEvvodorLoginViewModel>();

        public AccountManagementViewModel AccountManagementViewModel =>
            SimpleIoc.Default.GetInstance<AccountManagementViewModel>();

        public OrganisationConsentViewModel OrganisationConsentViewModel =>
            SimpleIoc.Default.GetInstance<OrganisationConsentViewModel>();

        public AccountSettingsViewModel AccountSettingsViewModel =>
            SimpleIoc.Default.GetInstance<AccountSettingsViewModel>();

        public GenericConsentViewModel GenericConsentViewModel =>
            SimpleIoc.Default.GetInstance<GenericConsentViewModel>();

        public DeleteAccountViewModel DeleteAccountViewModel => SimpleIoc.Default.GetInstance<DeleteAccountViewModel>();

        /// <summary>
        /// The two reminder dialog view models are separate registrations, so each keeps its own
        /// cached instance and state.
        /// </summary>
        public MyEvvodorReminderDialogViewModel MyEvvodorReminderDialogViewModel =>
            SimpleIoc.Default.GetInstance<MyEvvodorReminderDialogViewModel>();

        public MyEvvodorReminderOTDialogViewModel MyEvvodorReminderOTDialogViewModel =>
            SimpleIoc.Default.GetInstance<MyEvvodorReminderOTDialogViewModel>();

        /// <summary>
        /// This base type is registered as a concrete class of its own, so it gets one shared
        /// instance separate from the instances of any view models resolved by the other getters.
        /// </summary>
        public WebApiViewModelBase WebApiViewModelBase => SimpleIoc.Default.GetInstance<WebApiViewModelBase>();

        public UserStatisticsViewModel UserStatisticsViewModel =>
            SimpleIoc.Default.GetInstance<UserStatisticsViewModel>();

        public TestInterfaceViewModel TestInterfaceViewModel => SimpleIoc.Default.GetInstance<TestInterfaceViewModel>();

        public DataTestViewModel DataTestViewModel => SimpleIoc.Default.GetInstance<DataTestViewModel>();

        public GenericTutorialViewModel GenericTutorialViewModel =>
            SimpleIoc.Default.GetInstance<GenericTutorialViewModel>();

        public GenericTutorialConnectViewModel GenericTutorialConnectViewModel => 
            SimpleIoc.Default.GetInstance<GenericTutorialConnectViewModel>();

        public PauseTimeDialogViewModel PauseTimeDialogViewModel =>
            SimpleIoc.Default.GetInstance<PauseTimeDialogViewModel>();

        public ReconnectionViewModel ReconnectionViewModel => SimpleIoc.Default.GetInstance<ReconnectionViewModel>();

        public AcceptEulaViewModel AcceptEulaViewModel => SimpleIoc.Default.GetInstance<AcceptEulaViewModel>();

        public SelectCountryViewModel SelectCountryViewModel => SimpleIoc.Default.GetInstance<SelectCountryViewModel>();

        /// <summary>
        /// Removing a Register line while keeping its getter leaves that getter resolving an
        /// unregistered type, so add or remove both together.
        /// </summary>
        public ForgotPasswordViewModel ForgotPasswordViewModel => SimpleIoc.Default.GetInstance<ForgotPasswordViewModel>();
    }
}
