/*
 * Drives the account login screen: the email, password and consent-checkbox setters clear any
 * earlier error and re-evaluate whether LoginCommand may run. Login signs in through the auth
 * service, runs the background agreement check, saves the token and, if the service then reports a
 * session, records an analytics event and navigates to account management. Any failure, including
 * a non-success login result, goes through a shared exception handler that fills LoginError. It
 * then sets LoginFailed and logs out. OnAppearing clears the password and consent each time the
 * page shows, so the user must re-enter both before logging in again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class MyEvvodorLoginViewModel : WebApiViewModelBase
    {
        readonly IAuthService authService;
        readonly IBackgroundService backgroundService;
        readonly IOBDialogService dialogService;
        readonly IOBNavigationService navigationService;
        readonly ITranslationService translationService;
        ICommand changeIsProsthesesUserAcceptedCommand;
        string email;
        bool emailIsValid = true;
        bool isProsthesesUserAccepted;
        AsyncCommand loginCommand;
        string loginError;
        bool loginFailed;
        string password;

        public MyEvvodorLoginViewModel(IOBNavigationService navigationService, IAuthService authService,
            ITranslationService translationService, IOBDialogService dialogService, IBackgroundService backgroundService, ITrace trace) : base(dialogService, trace)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.authService = authService;
            this.translationService = translationService;
            this.backgroundService = backgroundService;
            RegisterAccountCommand = new AsyncCommand(RegisterAccount, null, DebugExceptionHelper.OnException);
            ResetPasswordCommand = new AsyncCommand(ResetPassword, null, DebugExceptionHelper.OnException);
        }

        /// <summary>
        /// Login is enabled only when all four hold, e.g. a valid non-empty email and non-empty
        /// password still stay disabled until the consent box is accepted.
        /// </summary>
        bool CanExecuteLogin =>
            emailIsValid && !string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password) &&
            isProsthesesUserAccepted;

        public ICommand ChangeIsProsthesesUserAcceptedCommand
        {
            get
            {
                // Created once on first read and cached. The argument is negated before it is
                // stored, so passing true clears acceptance and passing false sets it.
                changeIsProsthesesUserAcceptedCommand = changeIsProsthesesUserAcceptedCommand ?? new RelayCommand<bool>(async accepted =>
                    {
                        IsProsthesesUserAccepted = !accepted;
                    });
                return changeIsProsthesesUserAcceptedCommand;
            }
        }

        public string Email
        {
            get => email;
            set
            {
                // Any edit hides the previous failure message, so a stale error never shows
                // against new input.
                LoginFailed = false;
                LoginError = null;
                Set(ref email, value);
                // Validity is recomputed from the stored value after Set, and CanExecute is
                // re-raised because CanExecuteLogin depends on it.
                EmailIsValid = MailHelper.IsValidEmailAddress(Email);
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public bool EmailIsValid
        {
            get => emailIsValid;
            set => Set(ref emailIsValid, value);
        }

        public bool IsProsthesesUserAccepted
        {
            get => isProsthesesUserAccepted;
            set
            {
                // The setter does not call RaiseCanExecuteChanged on its own, so the button state
                // follows the checkbox only through the next line.
                Set(() => IsProsthesesUserAccepted, ref isProsthesesUserAccepted, value);
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public AsyncCommand LoginCommand
        {
            get
            {
                // Lazily created and cached; the CanExecute delegate ignores its parameter and
                // reads CanExecuteLogin on every query.
                return loginCommand ?? (loginCommand = new AsyncCommand(async () => await Login(), parameter =>
                           CanExecuteLogin, DebugExceptionHelper.OnException));
            }
        }

        public string LoginError
        {
            get => loginError;
            set => Set(() => LoginError, ref loginError, value);
        }

        public bool LoginFailed
        {
            get => loginFailed;
            set => Set(() => LoginFailed, ref loginFailed, value);
        }

        public string Password
        {
            get => password;
            set
            {
                LoginFailed = false;
                LoginError = null;
                Set(ref password, value);
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand RegisterAccountCommand { get; set; }

        public ICommand ResetPasswordCommand { get; set; }

        public void OnAppearing()
        {
            // Going through the setters rather than the fields also raises CanExecuteChanged, so
            // the login button is disabled on every appearance.
            Password = string.Empty;

            IsProsthesesUserAccepted = false;
        }

        private async Task HandleConsentAccepted()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "CloudConnectivity", "Login" } });
            CloseLoadingDialog();
            await navigationService.NavigateTo("Account Management");
        }

        async Task Login()
        {
            // The spinner is started without awaiting it, and LoginFailed is reset so a retry
            // starts from a clean state.
            ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
            LoginFailed = false;
            try
            {
                var result = await authService.Login(email, password);

                if (result == Api.AuthModels.LoginResult.Success)
                {
                    // The spinner is closed before the agreement check, which may show its own UI,
                    // and reopened afterwards for the session check.
                    CloseLoadingDialog();
                    await backgroundService.CheckAgreementsAsync();

                    await authService.SaveToken(email);

                    ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
                    // If no session is reported here, nothing navigates; the spinner is closed at
                    // the end and the page stays as it is.
                    if (await authService.CheckIsLoggedIn())
                    {
                        await HandleConsentAccepted();
                    }
                }
                else
                {
                    // A non-success result is turned into an exception so it reaches the same
                    // handler and message path as a network or server error.
                    throw new Exception("Login Failed");
                }
            }
            catch (Exception ex)
            {
                CloseLoadingDialog();

                // The callback copies the resolved message into LoginError; the last argument is
                // the fallback text for errors no configured handler recognises.
                var exceptionHandler = new ExceptionHandler(translationService, dialogService, handler =>
                {
                    LoginError = handler.ErrorMessage;
                    return Task.FromResult(true);
                }, translationService.Translate("Login_failed"));
                await exceptionHandler.ConfigureAspException().ConfigureIdentityException().ConfigureException()
                    .HandleExceptions(ex, true);
                LoginFailed = true;
                // Logging out after a failure discards any token or partial session left by the
                // attempt.
                await authService.Logout();
            }

            // Runs after both the success path and the catch block, so the spinner is closed
            // whichever path was taken.
            CloseLoadingDialog();
        }

        async Task RegisterAccount()
        {
            await navigationService.NavigateTo("SignUp");
        }

        async Task ResetPassword()
        {
            await navigationService.NavigateTo("Forgot Password Page");
        }
    }
}
