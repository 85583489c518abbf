using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using OBApiClients.ConsentService;
using OBApiClients.ConsentService.Dtos;
using Vienna.Core.Services;
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Creates a cloud account with the current terms of use accepted, then signs in with it.
    /// </summary>
    public class SignUpViewModel : WebApiViewModelBase
    {
        private static readonly string CONSENT_BASE_URL = WelmeVel.Api.ApiOrigin.Apply("https://consents.service.example");
        private const int MIN_PASSWORD_LENGTH = 8;

        readonly IAuthService authService;
        readonly IConsentApiClient consentApiClient;
        readonly IOBDialogService dialogService;
        readonly IFeaturesManagerService featuresManagerService;
        readonly ILocalize localize;
        readonly IOBNavigationService navigationService;
        readonly ISettingsService settingsService;
        readonly ISystemService systemService;
        readonly ITranslationService translationService;
        ICommand changeIsConsentAcceptedCommand;
        ICommand closePageCommand;
        ICommand openPrivacyNoticeCommand;
        ICommand showNewFeaturesCommand;
        ICommand showTermsAndConditionsCommand;
        ICommand signUpCommand;
        bool conditionsAccepted;
        AgreementDocumentContentDto currentConsent;
        AgreementDocumentContentDto privacyNotice;
        string email;
        bool emailIsValid = true;
        string errorText;
        string firstName;
        bool firstNameIsValid = true;
        bool isConsentLoaded;
        string lastName;
        bool lastNameIsValid = true;
        string password;
        bool passwordIsValid = true;
        bool signUpOrConsentLoadFailed;

        public SignUpViewModel(IAuthService authService, IConsentApiClient consentApiClient, IOBNavigationService navigationService,
            ITranslationService translationService, IOBDialogService dialogService, ISystemService systemService,
            ISettingsService settingsService, IFeaturesManagerService featuresManagerService, ILocalize localize, ITrace trace)
            : base(dialogService, trace)
        {
            this.authService = authService;
            this.consentApiClient = consentApiClient;
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.dialogService = dialogService;
            this.systemService = systemService;
            this.settingsService = settingsService;
            this.featuresManagerService = featuresManagerService;
            this.localize = localize;
        }

        /// <summary>
        /// Read by the page when it is built, before it appears.
        /// </summary>
        public bool WasPreviouslyLoggedIn => Task.Run(() => authService.WasPreviouslyLoggedIn()).GetAwaiter().GetResult();

        public string FirstName
        {
            get => firstName;
            set
            {
                Set(ref firstName, value);
                FirstNameIsValid = !string.IsNullOrWhiteSpace(firstName);
            }
        }

        public bool FirstNameIsValid
        {
            get => firstNameIsValid;
            set => Set(ref firstNameIsValid, value);
        }

        public string LastName
        {
            get => lastName;
            set
            {
                Set(ref lastName, value);
                LastNameIsValid = !string.IsNullOrWhiteSpace(lastName);
            }
        }

        public bool LastNameIsValid
        {
            get => lastNameIsValid;
            set => Set(ref lastNameIsValid, value);
        }

        public string Email
        {
            get => email;
            set
            {
                Set(ref email, value);
                EmailIsValid = MailHelper.IsValidEmailAddress(email);
            }
        }

        public bool EmailIsValid
        {
            get => emailIsValid;
            set => Set(ref emailIsValid, value);
        }

        public string Password
        {
            get => password;
            set
            {
                Set(ref password, value);
                PasswordIsValid = IsValidPassword(password);
            }
        }

        public bool PasswordIsValid
        {
            get => passwordIsValid;
            set => Set(ref passwordIsValid, value);
        }

        public bool IsConsentLoaded
        {
            get => isConsentLoaded;
            set => Set(ref isConsentLoaded, value);
        }

        /// <summary>
        /// The current terms of use of the account.
        /// </summary>
        public AgreementDocumentContentDto CurrentConsent
        {
            get => currentConsent;
            set => Set(ref currentConsent, value);
        }

        public bool ConditionsAccepted
        {
            get => conditionsAccepted;
            set => Set(ref conditionsAccepted, value);
        }

        public bool SignUpOrConsentLoadFailed
        {
            get => signUpOrConsentLoadFailed;
            set => Set(ref signUpOrConsentLoadFailed, value);
        }

        public string ErrorText
        {
            get => errorText;
            set => Set(ref errorText, value);
        }

        public ICommand ClosePageCommand => closePageCommand ??= new AsyncCommand(() => navigationService.GoBack(), onException: DebugExceptionHelper.OnException);

        public ICommand ShowNewFeaturesCommand => showNewFeaturesCommand ??= new AsyncCommand(async () =>
        {
            var html = await featuresManagerService.GetMyEvvodorReminderDescriptionHtml(localize.Language);
            await dialogService.ShowCustomDialogWithViewModel("NewFeaturesDialog", this, html);
        }, onException: DebugExceptionHelper.OnException);

        public ICommand ShowTermsAndConditionsCommand => showTermsAndConditionsCommand ??= new RelayCommand(() =>
            OpenDocument(CurrentConsent));

        public ICommand OpenPrivacyNoticeCommand => openPrivacyNoticeCommand ??= new RelayCommand(() =>
            OpenDocument(privacyNotice));

        /// <summary>
        /// The bound value is the state before the tap, so the new state is its negation.
        /// </summary>
        public ICommand ChangeIsConsentAcceptedCommand => changeIsConsentAcceptedCommand ??= new RelayCommand<bool>(accepted =>
            ConditionsAccepted = !accepted);

        public ICommand SignUpCommand => signUpCommand ??= new AsyncCommand(SignUp, onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Each visit starts with an empty form and loads the current terms of use.
        /// </summary>
        public async void OnAppearing()
        {
            FirstName = LastName = Email = Password = string.Empty;
            FirstNameIsValid = LastNameIsValid = EmailIsValid = PasswordIsValid = true;
            ConditionsAccepted = false;
            SignUpOrConsentLoadFailed = false;
            IsConsentLoaded = false;

            try
            {
                // The account does not exist yet, so the documents are read anonymously.
                var consentResponse = await consentApiClient.GetAgreementDocumentContentAsync(AppConstant.ConsentIdTou, "current", localize.Language, false);
                if (consentResponse.IsSuccessStatusCode)
                {
                    var privacyResponse = await consentApiClient.GetAgreementDocumentContentAsync(
                        consentResponse.Content.PrivacyNoticeDocumentId, "current", consentResponse.Content.Language, false);
                    if (privacyResponse.IsSuccessStatusCode)
                    {
                        privacyNotice = privacyResponse.Content;
                        CurrentConsent = consentResponse.Content;
                        IsConsentLoaded = true;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                trace.LogException(e);
            }

            ErrorText = translationService.Translate("msg_internal_error");
            SignUpOrConsentLoadFailed = true;
        }

        public void OnDisappearing()
        {
            Password = string.Empty;
        }

        private void OpenDocument(AgreementDocumentContentDto document)
        {
            if (document != null)
            {
                systemService.OpenUrlWithBrowser(CONSENT_BASE_URL + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(
                    document.AgreementDocumentId, document.AgreementDocumentVersionId.ToString(), document.Language));
            }
        }

        private static bool IsValidPassword(string password)
        {
            return password != null && password.Length >= MIN_PASSWORD_LENGTH && password.Any(char.IsUpper)
                   && password.Any(char.IsLower) && password.Any(char.IsDigit);
        }

        async Task SignUp()
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Password = password;
            if (!FirstNameIsValid || !LastNameIsValid || !EmailIsValid || !PasswordIsValid || !IsConsentLoaded || !ConditionsAccepted)
            {
                return;
            }

            SignUpOrConsentLoadFailed = false;
            ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
            try
            {
                var accepted = new List<AcceptedAgreementDocument>
                {
                    new AcceptedAgreementDocument
                    {
                        AgreementDocumentContentId = CurrentConsent.Id,
                        AgreementDocumentId = CurrentConsent.AgreementDocumentId,
                        AgreementDocumentVersionId = CurrentConsent.AgreementDocumentVersionId
                    }
                };
                var result = await authService.Register(email.Trim(), password, firstName.Trim(), lastName.Trim(), localize.Language,
                    settingsService.SelectedCountryCode, systemService.ApplicationName, accepted);

                // The new account is signed in straight away.
                if (result == RegisterResult.Success
                    && await authService.Login(email.Trim(), password) == LoginResult.Success)
                {
                    await authService.SaveToken(email.Trim());
                    CloseLoadingDialog();
                    await navigationService.NavigateTo("Account Management");
                    return;
                }

                ErrorText = translationService.Translate(result == RegisterResult.Success ? "Login_failed"
                    : result == RegisterResult.EmailAlreadyInUse ? "registration_email_in_use"
                    : result == RegisterResult.ServiceUnavailable ? "unexpected_connection_error"
                    : "msg_internal_error");
            }
            catch (Exception e)
            {
                trace.LogException(e);
                ErrorText = translationService.Translate("msg_internal_error");
            }

            SignUpOrConsentLoadFailed = true;
            CloseLoadingDialog();
        }
    }
}
