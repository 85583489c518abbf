/*
 * Runs the delete-account flow. The delete command is enabled only once a password is entered.
 * Running it shows a confirmation dialog, and only Ok leads on to the real deletion. The deletion
 * shows a spinner, fetches the current user id and access token, and calls the auth service. On
 * success it informs the user, logs out and navigates to the login page. Failures are sorted by
 * HTTP status: no service means a no-internet message, a bad request marks the password as wrong,
 * and anything else shows a generic error.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.Utility;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core;
using WelmeVel.Core.Helper;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class DeleteAccountViewModel : WebApiViewModelBase
    {
        private readonly IOBNavigationService navigationService;
        private readonly IAuthService authService;
        private readonly IOBDialogService dialogService;
        private readonly ITranslationService translationService;
        private string errorTextPassword;
        private string password;
        private bool passwordIsNotValid;


        public DeleteAccountViewModel(IOBNavigationService navigationService,
                                      IAuthService authService,
                                      ITranslationService translationService,
                                      IOBDialogService dialogService,
                                      ITrace trace) : base(dialogService, trace)
        {
            this.navigationService = navigationService;
            this.authService = authService;
            this.dialogService = dialogService;
            this.translationService = translationService;
            
            // Whether the command can run depends on Password; the Password setter calls
            // RaiseCanExecuteChanged to refresh it.
            DeleteAccountCommand = new RelayCommand(async () => await DeleteAccountExecute(), DeleteAccountCanExecute);
            
            CancelCommand = new RelayCommand(async () => await CancelExecute());
        }

        public RelayCommand CancelCommand { get; }
        
        public RelayCommand DeleteAccountCommand { get; private set; }

        public string ErrorTextPassword {
            get => errorTextPassword;
            set => Set(ref errorTextPassword, value);
        }

        /// <summary>
        /// Each edit clears the wrong-password state and re-evaluates the delete command. This
        /// depends on DeleteAccountCommand already being assigned in the constructor.
        /// </summary>
        public string Password {
            get => password;
            set {
                Set(ref password, value);

                PasswordIsNotValid = false;

                ErrorTextPassword = String.Empty;

                DeleteAccountCommand.RaiseCanExecuteChanged();
            }
        }

        public bool PasswordIsNotValid {
            get => passwordIsNotValid;
            set => Set(ref passwordIsNotValid, value);
        }

        #region Private Methods
        private async Task CancelExecute()
        {
            await navigationService.GoBack();
        }
        /// <summary>
        /// Any non-empty value enables deletion, including one made only of spaces.
        /// </summary>
        private bool DeleteAccountCanExecute()
        {
            return !string.IsNullOrEmpty(Password);
        }

        private async Task DeleteAccountConfirmed()
        {
            try
            {
                
                // The spinner call is not awaited, so the auth requests start while it is still
                // opening.
                ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));

                string userId = await authService.GetCurrentUserId();
                string accessToken = await authService.GetAccessToken();
               
                bool success = await authService.Delete(userId, Password, accessToken);
                                
                // Closed before the result is checked, so the dialogs that follow do not sit under
                // the spinner. Each catch closes it again because a throw before this line skips
                // it.
                CloseLoadingDialog();
                
                if (success)
                {
                    await dialogService.ShowInfoDialog(translationService.Translate("msg_account_deleted_success"), "",
                    translationService.Translate("bt_okay"), false);
                   
                    await authService.Logout();

                    await navigationService.NavigateTo("MyEvvodor Login");
                }
                else
                {
                    // A false result is turned into BadRequest so that it falls into the
                    // wrong-password handler below.
                    throw new AspException(HttpStatusCode.BadRequest);
                }
            }
            catch (AspException e) when (e.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                CloseLoadingDialog();
                await dialogService.ShowInfoDialog(translationService.Translate("title_error_minor"), translationService.Translate("msg_no_internet"), translationService.Translate("stringOK"), true);
                return;
            }
            catch (AspException e) when (e.StatusCode == HttpStatusCode.BadRequest)
            {
                CloseLoadingDialog();
                PasswordIsNotValid = true;
                ErrorTextPassword = translationService.Translate("lbl_delete_account_wrong_password");
            }
            catch (Exception )
            {
                CloseLoadingDialog();
                await dialogService.ShowInfoDialog(translationService.Translate("title_error_minor"), translationService.Translate("msg_internal_error"), translationService.Translate("stringOK"), true);
            }
        }

        private async Task DeleteAccountExecute()
        {
            // A new confirmation model is built for each attempt, with the delete and cancel
            // labels translated.
            GenericInfoDialogViewModel model = new GenericInfoDialogViewModel
            {
                OkButtonText = translationService.Translate("lbl_delete_account"),
                CancelButtonText = translationService.Translate("str_cancel"),
                PageTitle = translationService.Translate("msg_delete_account")
            };
            
            var response = await dialogService.ShowCustomDialogWithViewModel(nameof(ViewIndices.GenericInfoDialog), model);
            // Any answer other than Ok does nothing.
            if(response == DialogResult.Ok)
            {
                await DeleteAccountConfirmed();
            }
        }

        

        #endregion
    }
}
