using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using OBApiClients.ConsentService;
using OBApiClients.ConsentService.Dtos;
using OBApiClients.ConsentService.Enums;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using Vienna.Core.Services;

namespace WelmeVel.Core.Services
{
    /// <summary>
    /// Shows consent dialogs and records each decision with the consent service. Every write first
    /// loads the user's existing agreement for the document, so an earlier record is updated in
    /// place and a new one is built only when none exists.
    /// </summary>
    public class ConsentHandlingService : IConsentHandlingService
    {
        private static readonly string CONSENT_BASE_URL = WelmeVel.Api.ApiOrigin.Apply("https://consents.service.example");

        private readonly IConsentApiClient consentApiClient;
        private readonly IAuthService authService;
        private readonly IOBDialogService dialogService;
        private readonly ISystemService systemService;
        private readonly ITranslationService translationService;

        public ConsentHandlingService(IConsentApiClient consentApiClient, IAuthService authService, IOBDialogService dialogService,
            ISystemService systemService, ITranslationService translationService)
        {
            this.consentApiClient = consentApiClient;
            this.authService = authService;
            this.dialogService = dialogService;
            this.systemService = systemService;
            this.translationService = translationService;
        }

        /// <summary>
        /// Returns Error when the user is not logged in or when a consent service call fails. If
        /// the dialog is cancelled and optional is true, it returns Canceled and nothing is saved.
        /// Any other result that is not Confirmed is stored as Declined.
        /// </summary>
        public async Task<ConsentUpdateResults> HandleConsentAsync(AgreementDocumentContentDto consent, bool isUpdate, bool optional = false)
        {
            var isLoggedIn = await authService.CheckIsLoggedIn();
            if (!isLoggedIn)
            {
                return ConsentUpdateResults.Error;
            }

            var userId = await authService.GetCurrentUserId();

            string pageTitle = null;
            // Only these two document ids get a page title. For any other document the title stays
            // null.
            switch (consent.AgreementDocumentId)
            {
                case "T_MYOB":
                    pageTitle = translationService.Translate("dialog_tou_update_title");
                    break;
                case "CA_MYO_PLUS":
                    pageTitle = translationService.Translate("dialog_terms_ca_myoplus_title");
                    break;
            }
            // The privacy notice is always taken at its "current" version, while the main document
            // uses the version carried in the consent. A failed fetch returns Error.
            var privacyResponse = await consentApiClient.GetAgreementDocumentContentAsync(consent.PrivacyNoticeDocumentId, "current", consent.Language);
            if (!privacyResponse.IsSuccessStatusCode)
            {
                return ConsentUpdateResults.Error;
            }

            var vm = new ConsentLayoutViewModel(systemService)
            {
                PrivacyNoticeUri = CONSENT_BASE_URL + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(consent.PrivacyNoticeDocumentId, privacyResponse.Content.AgreementDocumentVersionId.ToString(), consent.Language),
                FullContentUri = CONSENT_BASE_URL + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(consent.AgreementDocumentId, consent.AgreementDocumentVersionId.ToString(), consent.Language),
                OpenPrivacyNoticeText = consent.PrivacyNotice,
                ShowContentText = translationService.Translate("lbl_display_full_text"),
                Description = isUpdate ? consent.UpdateInformationText : consent.AgreementContextText,
                Title = consent.Title,
                AcceptConsentText = consent.ShortText,
                PageTitle = pageTitle,
                DocumentId = consent.AgreementDocumentId
            };

            var dialogResult = await dialogService.ShowCustomDialogWithViewModel("GenericConsentDialog", vm);

            // Cancelling a required consent does not return early. It falls through and is saved
            // as Declined.
            if (dialogResult == DialogResult.Cancelled && optional)
            {
                return ConsentUpdateResults.Canceled;
            }

            var viewmodel = SimpleIoc.Default.GetInstance<WebApiViewModelBase>();
            // The spinner is shown without being awaited. Every return after this point closes it
            // first.
            viewmodel.ShowLoadingDialogAsync(translationService.Translate("lbl_spinner_text"));

            var accepted = dialogResult == DialogResult.Confirmed;

            var agreementResult = await consentApiClient.GetAgreementsAsync(userId, consent.AgreementDocumentId);
            if (!agreementResult.IsSuccessStatusCode)
            {
                viewmodel.CloseLoadingDialog();
                return ConsentUpdateResults.Error;
            }

            // Only the first agreement returned is updated, and any others are left as they are.
            var agreement = agreementResult.Content.FirstOrDefault();
            if (agreement == null)
            {
                // Guid.Parse throws if the current user id is not a GUID.
                agreement = new AgreementDto
                {
                    AgreementDocumentId = consent.AgreementDocumentId,
                    UserId = Guid.Parse(userId)
                };
            }

            // The agreement is moved to this content, version and language whether it was accepted
            // or declined.
            agreement.AgreementDocumentContentId = consent.Id;
            agreement.AgreementDocumentVersionId = consent.AgreementDocumentVersionId;
            agreement.AgreementDocumentContentLanguage = consent.Language;
            agreement.Status = accepted ? AgreementStatus.Active : AgreementStatus.Declined;

            var addResult = await consentApiClient.AddOrUpdateAgreementAsync(userId, agreement);
            viewmodel.CloseLoadingDialog();

            if (!addResult.IsSuccessStatusCode)
            {
                return ConsentUpdateResults.Error;
            }

            if (accepted)
            {
                return ConsentUpdateResults.Updated;
                
            }
            else
            {
                return ConsentUpdateResults.Revoked;
            }
        }

        /// <summary>
        /// Only a Confirmed or Declined dialog result leads to any change. Any other result leaves
        /// the invitation untouched.
        /// </summary>
        public async Task HandleInvitationsAsync(InvitationDto invitation, AgreementDocumentContentDto currentConsent, OrganisationConsentLayoutViewModel vm)
        {
            vm.Organisation = invitation.Organisation;
            var result = await dialogService.ShowCustomDialogWithViewModel("OrganisationInvitationConsenDialog", vm);
            if (result != DialogResult.Confirmed && result != DialogResult.Declined)
                return;

            var userId = await authService.GetCurrentUserId();

            // The lookup is narrowed to the inviting organisation, so each organisation has its
            // own agreement.
            var agreementResult = await consentApiClient.GetAgreementsAsync(userId, currentConsent.AgreementDocumentId, invitation.OrganisationId.ToString());
            if (!agreementResult.IsSuccessStatusCode)
            {
                await ShowUnknownError();
                return;
            }
            var agreement = agreementResult.Content.FirstOrDefault();
            if (agreement == null)
            {
                // A new agreement always uses the organisation document id, not
                // currentConsent.AgreementDocumentId.
                agreement = new AgreementDto
                {
                    AgreementDocumentId = "CU_MYOB_ORGA",
                    UserId = Guid.Parse(userId)
                };
            }

            agreement.AgreementDocumentContentId = currentConsent.Id;
            agreement.AgreementDocumentVersionId = currentConsent.AgreementDocumentVersionId;
            agreement.AgreementDocumentContentLanguage = currentConsent.Language;
            agreement.PartnerExternalId = invitation.OrganisationId.ToString();
            agreement.PartnerName = invitation.Organisation.Name;
            agreement.PartnerType = PartnerType.Organisation;
            agreement.Status = result == DialogResult.Confirmed ? AgreementStatus.Active : AgreementStatus.Declined;

            var addResult = await consentApiClient.AddOrUpdateAgreementAsync(userId, agreement);
            if (!addResult.IsSuccessStatusCode)
            {
                await ShowUnknownError();
                return;
            }

            // The invitation state is set only after the agreement has been stored. If the
            // invitation update fails, the error dialog is shown and the outcome message still
            // follows.
            invitation.InvitationState = result == DialogResult.Confirmed ? InvitationState.Accepted : InvitationState.Rejected;
            var invitationResult = await authService.UpdateInvitationAsync(userId, invitation);
            if (!invitationResult)
            {
                await ShowUnknownError();
            }

            var infoText = "";
            if (invitation.InvitationState == InvitationState.Accepted)
            {
                infoText = string.Format(translationService.Translate("msg_connection_accepted"), invitation.Organisation.Name);
            }
            else
            {
                infoText = string.Format(translationService.Translate("msg_connection_cancelled"), invitation.Organisation.Name);
            }

            await dialogService.ShowInfoDialog(infoText, "", translationService.Translate("bt_okay"), false, true, 0.8);
        }

        /// <summary>
        /// Returns (null, null) if either the organisation terms or their privacy notice cannot be
        /// fetched. The returned consent is later passed to HandleInvitationsAsync and
        /// RevokeOrganisationConsent.
        /// </summary>
        public async Task<(OrganisationConsentLayoutViewModel viewModel, AgreementDocumentContentDto currentConsent)> GetOrganisationConsentLayoutViewModelAsync(string language)
        {
            var termsContent = await consentApiClient.GetAgreementDocumentContentAsync("CU_MYOB_ORGA", "current", language);
            if (!termsContent.IsSuccessStatusCode)
            {
                return (null, null);
            }

            var currentConsent = termsContent.Content;

            var privacyResponse = await consentApiClient.GetAgreementDocumentContentAsync(currentConsent.PrivacyNoticeDocumentId, "current", currentConsent.Language);
            if (!privacyResponse.IsSuccessStatusCode)
            {
                return (null, null);
            }

            var privacyContent = privacyResponse.Content;

            var vm = new OrganisationConsentLayoutViewModel(systemService)
            {
                PrivacyNoticeUri = CONSENT_BASE_URL + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(currentConsent.PrivacyNoticeDocumentId, privacyContent.AgreementDocumentVersionId.ToString(), currentConsent.Language),
                FullContentUri = CONSENT_BASE_URL + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(currentConsent.AgreementDocumentId, currentConsent.AgreementDocumentVersionId.ToString(), currentConsent.Language),
                OpenPrivacyNoticeText = currentConsent.PrivacyNotice,
                ShowContentText = translationService.Translate("lbl_display_full_text"),
                Description = currentConsent.AgreementContextText,
                Title = currentConsent.Title,
                AcceptConsentText = currentConsent.ShortText
            };

            return (vm, currentConsent);
        }

        /// <summary>
        /// Runs in two steps: it first stores the organisation agreement as Revoked, then removes
        /// the patient from the organisation. If the removal fails, the agreement stays revoked and
        /// false is returned.
        /// </summary>
        public async Task<bool> RevokeOrganisationConsent(AgreementDocumentContentDto content, InvitationDto invitation)
        {
            var userId = await authService.GetCurrentUserId();

            var agreementResult = await consentApiClient.GetAgreementsAsync(userId, content.AgreementDocumentId, invitation.OrganisationId.ToString());
            if (!agreementResult.IsSuccessStatusCode)
            {
                await ShowUnknownError();
                return false;
            }
            var agreement = agreementResult.Content.FirstOrDefault();
            if (agreement == null)
            {
                // With no existing record, a new Revoked agreement is created, so the revocation
                // is still recorded.
                agreement = new AgreementDto
                {
                    AgreementDocumentId = "CU_MYOB_ORGA",
                    UserId = Guid.Parse(userId)
                };
            }

            agreement.AgreementDocumentContentId = content.Id;
            agreement.AgreementDocumentVersionId = content.AgreementDocumentVersionId;
            agreement.AgreementDocumentContentLanguage = content.Language;
            agreement.Status = AgreementStatus.Revoked;

            var addResult = await consentApiClient.AddOrUpdateAgreementAsync(userId, agreement);
            if (!addResult.IsSuccessStatusCode)
            {
                await ShowUnknownError();
                return false;
            }

            var result = await authService.RemovePatientFromOrganisationsAsync(invitation.OrganisationId.ToString(), userId);
            if (!result)
            {
                await ShowUnknownError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a read-only view of an agreement that was already accepted. The document is
        /// loaded at the agreed version, and the privacy notice at its current version. Returns
        /// null when the user is not logged in or a fetch fails.
        /// </summary>
        public async Task<(ConsentLayoutViewModel layoutViewModel, AgreementDocumentContentDto consent)?> GetConsentLayoutViewModelForAcceptedConsent(AgreementDto agreement, string language)
        {
            var isLoggedIn = await authService.CheckIsLoggedIn();
            if (!isLoggedIn)
            {
                return null;
            }

            var consentResponse = await consentApiClient.GetAgreementDocumentContentAsync(agreement.AgreementDocumentId, agreement.AgreementDocumentVersionId.ToString(), language);
            if (!consentResponse.IsSuccessStatusCode)
            {
                return null;
            }

            var consent = consentResponse.Content;

            var privacyResponse = await consentApiClient.GetAgreementDocumentContentAsync(consent.PrivacyNoticeDocumentId, "current", language);
            if (!privacyResponse.IsSuccessStatusCode)
            {
                return null;
            }

            var privacyContent = privacyResponse.Content;

            var vm = new ConsentLayoutViewModel(systemService)
            {
                PrivacyNoticeUri = CONSENT_BASE_URL + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(consent.PrivacyNoticeDocumentId, privacyContent.AgreementDocumentVersionId.ToString(), language),
                FullContentUri = CONSENT_BASE_URL + consentApiClient.GetAgreementDocumentContentBlobDownloadLinkAsync(consent.AgreementDocumentId, consent.AgreementDocumentVersionId.ToString(), language),
                OpenPrivacyNoticeText = consent.PrivacyNotice,
                ShowContentText = translationService.Translate("lbl_display_full_text"),
                Description = consent.AgreementContextText,
                Title = consent.Title,
                AcceptConsentText = consent.ShortText,
                IsConsentAccepted = true,
                IsConsentChangeEnabled = false,
                DocumentId = agreement.AgreementDocumentId
            };

            return (vm, consent);
        }

        /// <summary>
        /// The status is set on the passed object before the call. If the call fails, the caller's
        /// agreement still holds Revoked.
        /// </summary>
        public async Task<ConsentUpdateResults> RevokeConsent(AgreementDto agreement)
        {
            agreement.Status = AgreementStatus.Revoked;
            var result = await consentApiClient.AddOrUpdateAgreementAsync(agreement.UserId.ToString(), agreement);
            if (!result.IsSuccessStatusCode)
            {
                return ConsentUpdateResults.Error;
            }
            return ConsentUpdateResults.Revoked;
        }

        /// <summary>
        /// Shows the shared generic error dialog used after a failed consent or invitation call.
        /// </summary>
        private async Task ShowUnknownError()
        {
            await dialogService.ShowInfoDialog(translationService.Translate("lbl_error"), translationService.Translate("msg_internal_error"), translationService.Translate("stringOK"), true, true, 0.8);
        }
    }
}
