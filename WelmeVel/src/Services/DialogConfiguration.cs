/*
 * Registers the app's dialog views with the dialog service under string keys. ConfigureDialogs
 * needs the injected service to be the concrete OBDialogService, because registration goes through
 * that type.
 */
using System;
using WelmeVel.Dialogs;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Services;

namespace WelmeVel.Services
{
    public class DialogConfiguration
    {
        private readonly IOBDialogService dialogService;

        public DialogConfiguration(IOBDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public void ConfigureDialogs()
        {
            // The cast yields null for any other implementation, which becomes an
            // InvalidCastException before anything is registered.
            var testService = dialogService as OBDialogService;
            if (testService == null)
            {
                throw new InvalidCastException("Expected an OBDialogService.");
            }

            // Keys are plain strings and need not match the type name; for example,
            // GenericInfoDialog maps to GenericConsentInfoDialog.
            testService.RegisterDialog("loginDialog", typeof(LoginDialog));
            testService.RegisterDialog("countDownTimerDialog", typeof(CountdownTimerDialog));
            testService.RegisterDialog("infodialog", typeof(InfoDialog));
            testService.RegisterDialog("WarningDialog", typeof(WarningDialog));
            testService.RegisterDialog("GenericConsentDialog", typeof(GenericConsentDialog));
            testService.RegisterDialog("GenericInfoDialog", typeof(GenericConsentInfoDialog));
            testService.RegisterDialog("OrganisationInvitationConsenDialog", typeof(OrganisationDialog));
            testService.RegisterDialog("MyEvvodorReminderDialog", typeof(MyEvvodorReminderDialog));
            testService.RegisterDialog("MyEvvodorReminderOTDialog", typeof(MyEvvodorReminderOTDialog));
            testService.RegisterDialog("NewFeaturesDialog", typeof(NewFeaturesDialog));
            testService.RegisterDialog("SimpleLoadingDialog", typeof(SimpleLoadingDialog));
            testService.RegisterDialog("PauseTimeDialog", typeof(PauseTimeDialog));
        }
    }
}
