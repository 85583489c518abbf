/*
 * Backs a reminder dialog that shows HTML text and offers two actions. One opens a second dialog,
 * built on a fresh MyEvvodorReminderOTDialogViewModel that is handed this view model's navigation,
 * settings and system services. The other navigates to the login page by its route name. Both
 * commands are created on first read and cached, and exceptions they raise go to
 * DebugExceptionHelper.OnException.
 */
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class MyEvvodorReminderDialogViewModel : ViewModelBase
    {
        private readonly IOBDialogService dialogService;
        private readonly IOBNavigationService navigationService;
        private readonly ISettingsService settingsService;
        private readonly ISystemService systemService;
        private string htmlBody;
        private ICommand navigateToInfoClinicianlUserDialogCommand;
        private ICommand navigateToMyEvvodorLoginPageCommand;

        public MyEvvodorReminderDialogViewModel(IOBNavigationService navigationService,
            IOBDialogService dialogService, ISettingsService settingsService, ISystemService systemService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.settingsService = settingsService;
            this.systemService = systemService;
        }

        public string HtmlBody
        {
            get => htmlBody;
            set => Set(ref htmlBody, value);
        }

        public ICommand NavigateToInfoClinicianUserDialogCommand
        {
            get
            {
                // A new dialog view model is built on each execution, so the reminder state it
                // shows is read fresh from settings every time the dialog opens.
                navigateToInfoClinicianlUserDialogCommand = navigateToInfoClinicianlUserDialogCommand ?? new AsyncCommand(async () =>
                    {
                        var myEvvodorReminderOtDialogViewModel =
                            new MyEvvodorReminderOTDialogViewModel(navigationService, settingsService, systemService);
                        // The dialog result is awaited but not inspected; this command does
                        // nothing further after the dialog closes.
                        await dialogService.ShowCustomDialogWithViewModel("MyEvvodorReminderOTDialog",
                            myEvvodorReminderOtDialogViewModel);
                    },
                    null, DebugExceptionHelper.OnException);
                return navigateToInfoClinicianlUserDialogCommand;
            }
        }

        public ICommand NavigateToMyEvvodorLoginPageCommand
        {
            get
            {
                navigateToMyEvvodorLoginPageCommand = navigateToMyEvvodorLoginPageCommand ?? new AsyncCommand(async () =>
                    {
                        // The route name must match a page registered with the navigation service.
                        await (navigationService.NavigateTo("MyEvvodor Login"));
                    },
                    null, DebugExceptionHelper.OnException);
                return navigateToMyEvvodorLoginPageCommand;
            }
        }
    }
}
