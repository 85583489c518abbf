/*
 * Runs background checks when the app starts or resumes, by subscribing to the app life-cycle
 * events in the constructor. Both events run the same sequence: refresh country-based feature
 * availability, possibly show a reminder dialog, re-check the required agreements, then handle
 * pending invitations; start also bumps a logged-in start counter. The agreement pass fetches
 * outstanding documents for the current user and hands each to the consent handling service. On a
 * decline it asks the user, then either re-enters itself with the documents not yet handled or
 * logs out. A shared in-progress flag makes a new agreement pass return while another is waiting
 * on the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Models;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using OBApiClients.ConsentService;
using OBApiClients.ConsentService.Dtos;
using OBApiClients.Core;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using WelmeVel.Core.Helper;
using Vienna.Core.Services;

namespace WelmeVel.Core.Services
{
    public class BackgroundService : IBackgroundService
    {
        readonly IAuthService authService;
        readonly IConsentApiClient consentApiClient;
        readonly IConsentHandlingService consentHandlingService;
        readonly IOBDialogService dialogService;
        readonly IFeaturesManagerService featuresManagerService;
        readonly ILocalize localizer;
        readonly IOBNavigationService navigationService;
        /// <summary>
        /// Comma-joined consent ids built once in the constructor and sent as the document list
        /// when agreements are fetched.
        /// </summary>
        readonly string requiredConsents;
        readonly ISettingsService settingsService;
        readonly ISystemService systemService;
        readonly ITrace traceService;
        readonly ITranslationService translationService;
        /// <summary>
        /// Set before each document goes to consent handling and cleared afterwards, in each dialog
        /// branch and in the catch; while it is true, a new agreement pass returns at once, so a
        /// resume during an open consent dialog does not stack a second pass.
        /// </summary>
        bool isConsentProcessInProgress;

        public BackgroundService(ISettingsService settingsService, IAuthService authService, IConsentApiClient consentApiClient, ITranslationService translationService,
            IOBDialogService dialogService, ITrace traceService, IConsentHandlingService consentHandlingService, IAppLifeCycleService appLifeCycleService, ILocalize localizer,
            IFeaturesManagerService featuresManagerService, IOBNavigationService navigationService, ISystemService systemService)
        {
            this.settingsService = settingsService;
            this.consentApiClient = consentApiClient;
            this.consentHandlingService = consentHandlingService;
            this.authService = authService;
            this.translationService = translationService;
            this.dialogService = dialogService;
            this.traceService = traceService;
            this.localizer = localizer;
            this.featuresManagerService = featuresManagerService;
            this.navigationService = navigationService;
            this.systemService = systemService;

            appLifeCycleService.AppEnteringModeStart += AppLifeCycleServiceOnAppEnteringModeStart;
            appLifeCycleService.AppEnteringModeResume += AppLifeCycleService_AppEnteringModeResume;

            // Aggregate joins the ids with commas, so two ids X and Y give "X,Y"; Aggregate throws
            // on an empty list, but this list has two entries.
            var requiredConsentsList = new List<string> {AppConstant.ConsentIdTou, AppConstant.ConsentIdMyo};

            requiredConsents = requiredConsentsList.Aggregate((i, j) => i + "," + j);
        }

        public async Task CheckAgreementsAsync()
        {
            // Passes no preloaded documents, so the pass fetches the required agreements from the
            // consent API.
            await CheckAgreementsAsync(requiredConsents, true);
        }

        public async Task ShowNotificationForMyEvvodor()
        {
            try
            {
                // Checked in this order so ShowReminder, which advances and saves its counters,
                // runs only when the feature is active, nobody is logged in and the reminder is
                // not disabled.
                if (!settingsService.MyEvvodorFeaturesActive) return;

                if (await authService.CheckIsLoggedIn()) return;
                if (settingsService.MyEvvodorReminderDisabled) return;

                // A true result has already advanced the reminder counter and reset the interval,
                // even if no dialog follows below.
                var show = await ShowReminder();

                if (show)
                {
                    var lang = localizer.Language.ToLower();

                    var description = await featuresManagerService.GetMyEvvodorReminderDescriptionHtml(lang);

                    // With no description no dialog is shown, but the reminder still counts as
                    // used for this interval.
                    if (string.IsNullOrEmpty(description)) return;

                    var vm = new MyEvvodorReminderDialogViewModel(navigationService, dialogService, settingsService, systemService) {HtmlBody = description};

                    await dialogService.ShowCustomDialogWithViewModel("MyEvvodorReminderDialog", vm);
                }
            }
            catch (Exception e)
            {
                traceService.LogException(e);
            }
        }

        /// <summary>
        /// async void: each step logs its own exceptions; IncreaseStartUpCounter on start is
        /// logged by the start handler.
        /// </summary>
        async void AppLifeCycleService_AppEnteringModeResume(object sender, EventArgs e)
        {
            await CheckMyEvvodorAvailability();
            await ShowNotificationForMyEvvodor();
            await CheckAgreementsAsync();
            await CheckForInvitationsAsync();
        }

        /// <summary>
        /// Availability is checked before the reminder because ShowNotificationForMyEvvodor returns
        /// while the feature flag is unset, so a newly available feature can show its reminder in
        /// the same run.
        /// </summary>
        async void AppLifeCycleServiceOnAppEnteringModeStart(object sender, EventArgs e)
        {
            await CheckMyEvvodorAvailability();
            await ShowNotificationForMyEvvodor();
            try
            {
                // IncreaseStartUpCounter has no catch of its own; wrapping it here keeps a failure
                // from leaving the async void handler and skipping the agreement and invitation
                // checks.
                await IncreaseStartUpCounter();
            }
            catch (Exception ex)
            {
                traceService.LogException(ex);
            }
            await CheckAgreementsAsync();
            await CheckForInvitationsAsync();
        }

        /// <summary>
        /// Takes a comma-joined id list, whether the documents are required, and an optional
        /// preloaded list; when consents is given the API is not called, so documentIds only
        /// matters for the fetch.
        /// </summary>
        async Task CheckAgreementsAsync(string documentIds, bool required, List<AgreementDocumentContentDto> consents = null)
        {
            try
            {
                if (isConsentProcessInProgress) return;

                var userId = await authService.GetCurrentUserId();

                // Without a user id there is no one to check agreements for, so the session is
                // ended.
                if (string.IsNullOrEmpty(userId))
                {
                    await authService.Logout();
                    return;
                }

                if (consents == null)
                {
                    var checkAgreementResponse = await consentApiClient.GetAgreementContentsForUserAsync(userId, localizer.Language, documentIds, required, false);

                    // A failed fetch ends the pass quietly, and the next start or resume tries
                    // again.
                    if (!checkAgreementResponse.IsSuccessStatusCode) return;

                    consents = checkAgreementResponse.Content;
                }

                // Ids finished in this pass, used to build the remaining list when a decline
                // re-enters the method.
                var handledAgreements = new List<string>();

                foreach (var doc in consents)
                {
                    isConsentProcessInProgress = true;

                    // The third argument is the inverse of required, so a required pass passes
                    // false.
                    var consentUpdateResults = await consentHandlingService.HandleConsentAsync(doc, doc.IsUpdate, !required);

                    // After logout and the error dialog the loop moves on to the next document;
                    // this id is not added to handledAgreements.
                    if (consentUpdateResults == ConsentUpdateResults.Unknown)
                    {
                        await authService.Logout();
                        await dialogService.ShowInfoDialog(translationService.Translate("lbl_error"), translationService.Translate("msg_internal_error"), translationService.Translate("stringOK"));
                        isConsentProcessInProgress = false;
                        continue;
                    }

                    if (consentUpdateResults == ConsentUpdateResults.Declined)
                    {
                        // Only the two known consent ids get a follow-up dialog; a declined
                        // document with any other id falls through and is recorded as handled.
                        switch (doc.AgreementDocumentId)
                        {
                            case AppConstant.ConsentIdTou:
                                {
                                    var dial = await dialogService.ShowCustomDialogWithViewModel("GenericInfoDialog", new GenericInfoDialogViewModel
                                                                                                 {
                                                                                                     CancelButtonText = translationService.Translate("bt_logout"),
                                                                                                     OkButtonText = translationService.Translate("btn_keepaccount"),
                                                                                                     PageTitle = translationService.Translate("revoke_consent_title"),
                                                                                                     TextBlocks = new List<string>
                                                                                                     {
                                                                                                         translationService.Translate("dialog_tou_update_hint"),
                                                                                                         translationService.Translate("contact_myob_questions")
                                                                                                     }
                                                                                                 });

                                    // Cleared before the nested call, which would otherwise return
                                    // at once on the in-progress check.
                                    isConsentProcessInProgress = false;

                                    if (dial == DialogResult.Ok)
                                    {
                                        // The declined document is not yet in handledAgreements,
                                        // so it stays in the list: with documents [Tou, Myo] and
                                        // Tou declined first, consentsLeft is [Tou, Myo] and the
                                        // nested pass presents Tou again.
                                        var consentsLeft = consents.Where(x => !handledAgreements.Contains(x.AgreementDocumentId)).ToList();

                                        // The nested pass handles the remaining documents, so
                                        // this pass ends here.
                                        await CheckAgreementsAsync(AppConstant.ConsentIdTou, true, consentsLeft);
                                        return;
                                    }
                                    else
                                    {
                                        // Choosing logout ends the session and this pass.
                                        await authService.Logout();
                                        return;
                                    }
                                }

                            case AppConstant.ConsentIdMyo:
                                {
                                    var dial = await dialogService.ShowCustomDialogWithViewModel("GenericInfoDialog",
                                                                                                 new GenericInfoDialogViewModel
                                                                                                 {
                                                                                                     CancelButtonText = translationService.Translate("bt_terms_disconnect"),
                                                                                                     OkButtonText = translationService.Translate("bt_back"),
                                                                                                     PageTitle = translationService.Translate("revoke_consent_title"),
                                                                                                     TextBlocks = new List<string> {doc.RevokeWarningText}
                                                                                                 });

                                    isConsentProcessInProgress = false;

                                    // Ok here is the back button: the remaining documents,
                                    // including this one, are offered again by a nested pass.
                                    if (dial == DialogResult.Ok)
                                    {
                                        var consentsLeft = consents.Where(x => !handledAgreements.Contains(x.AgreementDocumentId)).ToList();
                                        await CheckAgreementsAsync(AppConstant.ConsentIdMyo, true, consentsLeft);
                                        return;
                                    }
                                    else
                                    {
                                        // The disconnect choice confirms the deletion and then
                                        // ends the session.
                                        await dialogService.ShowInfoDialog(translationService.Translate("msg_connection_deleted"),
                                                                           "",
                                                                           translationService.Translate("bt_okay"),
                                                                           false);

                                        await authService.Logout();
                                        return;
                                    }
                                }
                        }
                    }

                    // Reached for each document that did not end the pass; the flag is cleared and
                    // the id recorded so a later retry skips it.
                    isConsentProcessInProgress = false;
                    handledAgreements.Add(doc.AgreementDocumentId);
                }
            }
            catch (Exception e)
            {
                // Cleared on failure so an exception while a dialog was pending does not block
                // every later pass.
                isConsentProcessInProgress = false;
                traceService.LogException(e);
            }
        }

        /// <summary>
        /// Only for a logged-in user; an empty invitation list skips fetching the consent layout.
        /// </summary>
        async Task CheckForInvitationsAsync()
        {
            try
            {
                var loggedIn = await authService.CheckIsLoggedIn();

                if (!loggedIn) return;

                var invites = await authService.GetInvitationsAsync();

                if (invites.Count == 0) return;

                var (vm, currentConsent) = await consentHandlingService.GetOrganisationConsentLayoutViewModelAsync(localizer.Language);

                // The layout view model and current consent are fetched once and shared by every
                // invitation; if either is missing, none are handled.
                if (vm == null || currentConsent == null) return;

                // Invitations are handled one at a time, each awaited before the next.
                foreach (var invite in invites) await consentHandlingService.HandleInvitationsAsync(invite, currentConsent, vm);
            }
            catch (Exception exception)
            {
                traceService.LogException(exception);
            }
        }

        /// <summary>
        /// Once the feature flag is true it is not fetched again; while it is false, availability
        /// is fetched only when a country code is stored, and the result is saved.
        /// </summary>
        async Task CheckMyEvvodorAvailability()
        {
            try
            {
                if (settingsService.MyEvvodorFeaturesActive) return;

                var countryName = settingsService.SelectedCountryCode;
                if (string.IsNullOrEmpty(countryName)) return;

                settingsService.MyEvvodorFeaturesActive = await featuresManagerService.GetMyEvvodorFeaturesCountryAvailability(countryName);
                await settingsService.SaveChangesAsync();
            }
            catch (Exception e)
            {
                traceService.LogException(e);
            }
        }

        /// <summary>
        /// Counts only starts with a logged-in user and saves at once; exceptions reach the caller.
        /// </summary>
        async Task IncreaseStartUpCounter()
        {
            if (await authService.CheckIsLoggedIn())
            {
                settingsService.LoggedInStartUpCounter++;
                await settingsService.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Shows while the counter is at most the maximum: with max 2 and counter starting at 0,
        /// reminders show at counters 0, 1 and 2, and at 3 it stops. Days is whole days, so 47
        /// hours gives 1 and a 2-day interval waits until 48 hours have passed.
        /// </summary>
        async Task<bool> ShowReminder()
        {
            var lastStartDate = settingsService.AppLastStartDate;
            var now = DateTime.Now;

            if (settingsService.MyEvvodorReminderCounter > settingsService.MyEvvodorReminderMaxCounter) return false;

            if ((now - lastStartDate).Days >= settingsService.MyEvvodorReminderDays)
            {
                // Reset only when a reminder is due, so the stored date marks the last reminder
                // rather than every start.
                settingsService.AppLastStartDate = DateTime.Now;

                // Checked before the increment, so the first-start flag is cleared from the third
                // reminder on (counter 2 becomes 3).
                if (settingsService.MyEvvodorReminderCounter > 1) settingsService.AppFirstStart = false;

                settingsService.MyEvvodorReminderCounter++;
                await settingsService.SaveChangesAsync();
                return true;
            }

            return false;
        }
    }
}
