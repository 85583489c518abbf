using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using OBApiClients.ConsentService.Dtos;
using Vienna.Core.Services;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Shows an agreement the user has accepted and lets the user revoke it. Both documents are
    /// required for the account, so a revoke ends the session.
    /// </summary>
    public class GenericConsentViewModel : WebApiViewModelBase
    {
        readonly IAuthService authService;
        readonly IConsentHandlingService consentHandlingService;
        readonly IOBDialogService dialogService;
        readonly ILocalize localize;
        readonly IOBNavigationService navigationService;
        readonly ITranslationService translationService;
        RelayCommand cancelCommand;
        AgreementDocumentContentDto consent;
        ConsentLayoutViewModel consentLayoutViewModel;
        string documentId;
        RelayCommand revokeCommand;

        public GenericConsentViewModel(IConsentHandlingService consentHandlingService, IAuthService authService,
            IOBNavigationService navigationService, ITranslationService translationService, ILocalize localize,
            IOBDialogService dialogService, ITrace trace) : base(dialogService, trace)
        {
            this.consentHandlingService = consentHandlingService;
            this.authService = authService;
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.localize = localize;
            this.dialogService = dialogService;
        }

        public AgreementDto Agreement { get; set; }

        public string DocumentId
        {
            get => documentId;
            set => Set(ref documentId, value);
        }

        public ConsentLayoutViewModel ConsentLayoutViewModel
        {
            get => consentLayoutViewModel;
            set => Set(ref consentLayoutViewModel, value);
        }

        public RelayCommand CancelCommand => cancelCommand ??= new RelayCommand(Cancel);

        public RelayCommand RevokeCommand => revokeCommand ??= new RelayCommand(Revoke);

        /// <summary>
        /// async void: called by the page; any failure ends by going back.
        /// </summary>
        public async void OnAppearing()
        {
            // Cleared first, so the page hears of the document even when it is the same as last time.
            DocumentId = null;
            try
            {
                ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
                var result = await consentHandlingService.GetConsentLayoutViewModelForAcceptedConsent(Agreement, localize.Language);
                CloseLoadingDialog();
                if (result == null)
                {
                    await ShowUnknownError();
                    await navigationService.GoBack();
                    return;
                }

                consent = result.Value.consent;
                ConsentLayoutViewModel = result.Value.layoutViewModel;
                DocumentId = Agreement.AgreementDocumentId;
            }
            catch (Exception e)
            {
                CloseLoadingDialog();
                trace.LogException(e);
                await navigationService.GoBack();
            }
        }

        async void Cancel()
        {
            await navigationService.GoBack();
        }

        async void Revoke()
        {
            try
            {
                var viewModel = new GenericInfoDialogViewModel
                {
                    OkButtonText = translationService.Translate("bt_withdraw"),
                    CancelButtonText = translationService.Translate("bt_back"),
                    PageTitle = translationService.Translate("revoke_consent_title"),
                    TextBlocks = new List<string> { consent.RevokeWarningText }
                };

                if (await dialogService.ShowCustomDialogWithViewModel("GenericInfoDialog", viewModel) != DialogResult.Ok)
                {
                    return;
                }

                ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
                var result = await consentHandlingService.RevokeConsent(Agreement);
                CloseLoadingDialog();
                if (result != ConsentUpdateResults.Revoked)
                {
                    await ShowUnknownError();
                    return;
                }

                await authService.Logout();
                // The page is modal: it closes before the login page opens below it.
                await navigationService.GoBack();
                await navigationService.NavigateTo("MyEvvodor Login");
            }
            catch (Exception e)
            {
                CloseLoadingDialog();
                trace.LogException(e);
                await ShowUnknownError();
            }
        }

        private async Task ShowUnknownError()
        {
            await DialogServiceExtension.ShowInfoDialog(dialogService, translationService.Translate("lbl_error"),
                translationService.Translate("msg_internal_error"), translationService.Translate("stringOK"), true, true, 0.8);
        }
    }
}
