/*
 * Shows an organisation consent the user has already granted and lets the user withdraw it.
 * OnAppearing loads the current agreement document under a fixed key in the UI language. It then
 * loads the privacy notice that document refers to and builds a read-only ConsentLayoutViewModel
 * from both. Revoke depends on the currentConsent that load stores, and on Invitation being set by
 * the caller, to confirm, inform the user and call the consent handling service. Every failure and
 * every exit closes the loading dialog and navigates back.
 */
using System;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Api.AuthModels;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using OBApiClients.ConsentService;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class OrganisationConsentViewModel : WebApiViewModelBase
    {
        readonly IConsentApiClient consentApiClient;
        readonly IConsentHandlingService consentHandlingService;
        readonly IOBDialogService dialogService;
        readonly ILocalize localize;
        readonly IOBNavigationService navigationService;
        readonly ISystemService systemService;
        readonly ITranslationService translationService;
        RelayCommand cancelCommand;
        ConsentLayoutViewModel consentVm;
        OBApiClients.ConsentService.Dtos.AgreementDocumentContentDto currentConsent;
        InvitationDto invitation;
        RelayCommand revokeCommand;

        public OrganisationConsentViewModel(ILocalize localize, IOBNavigationService navigationService,
            IDispatcherService dispatcherService, ITranslationService translationService,
            IOBDialogService dialogService, ISystemService systemService, IConsentApiClient consentApiClient,
            IConsentHandlingService consentHandlingService, ITrace trace) : base(dialogService,
            trace)
        {
            this.localize = localize;
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.systemService = systemService;
            this.consentApiClient = consentApiClient;
            this.consentHandlingService = consentHandlingService;
            this.dialogService = dialogService;
        }

        public RelayCommand CancelCommand
        {
            get { return cancelCommand = cancelCommand ?? new RelayCommand(Cancel); }
        }

        public ConsentLayoutViewModel ConsentVm
        {
            get => consentVm;
            set => Set(ref consentVm, value);
        }

        public InvitationDto Invitation
        {
            get => invitation;
            set => Set(ref invitation, value);
        }

        public RelayCommand RevokeCommand
        {
            get { return revokeCommand = revokeCommand ?? new RelayCommand(Revoke); }
        }

        /// <summary>
        /// Declared async void so the page can call it without awaiting; errors are handled here
        /// because nothing outside can observe them.
        /// </summary>
        public async void OnAppearing()
        {
            try
            {
                ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
                var contentResponse = await consentApiClient.GetAgreementDocumentContentAsync(
                    "CU_MYOB_ORGA",
                    "current",
                    localize.Language);
                // A non-success response shows the generic error and leaves the page, so ConsentVm
                // is never set to partial content.
                if (!contentResponse.IsSuccessStatusCode)
                {
                    CloseLoadingDialog();
                    await ShowUnknownError();
                    await navigationService.GoBack();
                    return;
                }

                currentConsent = contentResponse.Content;
                // The privacy notice id and language come from the first response, so this request
                // can only run after it succeeds.
                var privacyNoticeContentResponse = await consentApiClient.GetAgreementDocumentContentAsync(
                    currentConsent.PrivacyNoticeDocumentId, "current", currentConsent.Language);
                    
                if (!privacyNoticeContentResponse.IsSuccessStatusCode)
                {
                    CloseLoadingDialog();
                    await ShowUnknownError();
                    await navigationService.GoBack();
                    return;
                }

                // Each download link is the API origin joined with the relative path the client
                // builds from document id, version id and language. The notice uses the version id
                // from the second response and the full text uses the agreement's own version id.
                var consent = new ConsentLayoutViewModel(systemService)
                {
                    PrivacyNoticeUri = WelmeVel.Api.ApiOrigin.Apply("https://consents.example") + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(currentConsent.PrivacyNoticeDocumentId, privacyNoticeContentResponse.Content.AgreementDocumentVersionId.ToString(), currentConsent.Language),
                    FullContentUri = WelmeVel.Api.ApiOrigin.Apply("https://consents.example") + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(currentConsent.AgreementDocumentId, currentConsent.AgreementDocumentVersionId.ToString(), currentConsent.Language),
                    OpenPrivacyNoticeText = currentConsent.PrivacyNotice,
                    ShowContentText = translationService.Translate("lbl_display_full_text"),
                    Description = currentConsent.AgreementContextText,
                    Title = currentConsent.Title,
                    AcceptConsentText = currentConsent.ShortText,
                    IsConsentChangeEnabled = false,
                    IsConsentAccepted = true,
                    DocumentId = currentConsent.AgreementDocumentId
                };

                ConsentVm = consent;
                CloseLoadingDialog();
            }
            catch (Exception exception)
            {
                CloseLoadingDialog();
                Console.WriteLine(exception);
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
                // The confirmation dialog text comes from the loaded agreement's revoke warning,
                // so this needs OnAppearing to have stored currentConsent.
                var viewModel = new GenericInfoDialogViewModel
                {
                    OkButtonText = translationService.Translate("bt_withdraw"),
                    CancelButtonText = translationService.Translate("bt_back"),
                    PageTitle = translationService.Translate("revoke_consent_title"),
                    TextBlocks = new System.Collections.Generic.List<string>() { currentConsent.RevokeWarningText }
                };

                // Any result other than Ok, including a dismissed dialog, leaves the page without
                // revoking.
                if (await dialogService.ShowCustomDialogWithViewModel("GenericInfoDialog", viewModel) !=
                    MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult.Ok)
                {
                    await navigationService.GoBack();
                    return;
                }

                // The null-conditional covers a missing Invitation, giving a null argument that
                // string.Format renders as empty text; the organisation itself must not be null.
                var cancellationMessage = string.Format(translationService.Translate("msg_connection_cancelled"),
                    Invitation?.Organisation.Name);
                // The confirmation message is shown before the revoke call, so it appears even if
                // the call then fails and the catch block runs.
                await DialogServiceExtension.ShowInfoDialog(dialogService, cancellationMessage, "",
                    translationService.Translate("bt_okay"), false, true, 0.8);

                ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));
                await consentHandlingService.RevokeOrganisationConsent(currentConsent, Invitation);

                CloseLoadingDialog();

                await navigationService.GoBack();
            }
            catch (Exception ex)
            {
                CloseLoadingDialog();
                // The error is reported to App Center crash tracking before the generic error
                // dialog is shown.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await ShowUnknownError();
                await navigationService.GoBack();
            }
        }

        /// <summary>
        /// Shared error dialog for load and revoke failures; the two boolean arguments and the
        /// scale factor are passed unchanged to the dialog extension.
        /// </summary>
        private async Task ShowUnknownError()
        {
            await DialogServiceExtension.ShowInfoDialog(dialogService, translationService.Translate("lbl_error"),
                translationService.Translate("msg_internal_error"), translationService.Translate("stringOK"), true, true, 0.8);
        }
    }
}
