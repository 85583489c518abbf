using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Helper;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Asks the backend to send a password reset mail to the account's address.
    /// </summary>
    public class ForgotPasswordViewModel : WebApiViewModelBase
    {
        readonly IAuthService authService;
        readonly IOBDialogService dialogService;
        readonly IOBNavigationService navigationService;
        readonly ITranslationService translationService;
        ICommand cancelCommand;
        ICommand resetPasswordCommand;
        string email;
        bool emailIsValid = true;

        public ForgotPasswordViewModel(IAuthService authService, IOBNavigationService navigationService,
            ITranslationService translationService, IOBDialogService dialogService, ITrace trace) : base(dialogService, trace)
        {
            this.authService = authService;
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.dialogService = dialogService;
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

        public ICommand CancelCommand => cancelCommand ??= new AsyncCommand(() => navigationService.GoBack(), onException: DebugExceptionHelper.OnException);

        public ICommand ResetPasswordCommand => resetPasswordCommand ??= new AsyncCommand(ResetPassword, onException: DebugExceptionHelper.OnException);

        async Task ResetPassword()
        {
            EmailIsValid = MailHelper.IsValidEmailAddress(email);
            if (!EmailIsValid)
            {
                return;
            }

            ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
            try
            {
                await authService.ResetPassword(email);
                CloseLoadingDialog();
                await dialogService.ShowInfoDialog(translationService.Translate("forgot_password_page_title"),
                    translationService.Translate("forgot_password_mail_sent"), translationService.Translate("bt_okay"));
                await navigationService.GoBack();
            }
            catch (Exception ex)
            {
                CloseLoadingDialog();
                await new ExceptionHandler(translationService, dialogService, translationService.Translate("msg_internal_error"))
                    .ConfigureAspException().ConfigureException().HandleExceptions(ex);
            }
        }
    }
}
