/*
 * Backs the secondary reminder dialog. It offers navigation to the devices page and opens a fixed
 * web address in the system browser. It also holds a checkbox that turns the reminder off and
 * writes that choice to settings right away. Whether the checkbox is shown depends on whether this
 * is the app's first start.
 */
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class MyEvvodorReminderOTDialogViewModel : ViewModelBase
    {
        readonly IOBNavigationService navigationService;
        readonly ISettingsService settingsService;
        readonly ISystemService systemService;
        ICommand changeReminderDisabledCommand;
        bool disableReminderVisible;
        private ICommand navigateToMyoPlusApp;
        ICommand openMyoConnectUrlCommand;

        bool reminderDisabled;

        public MyEvvodorReminderOTDialogViewModel(IOBNavigationService navigationService, ISettingsService settingsService, ISystemService systemService)
        {
            this.navigationService = navigationService;
            this.settingsService = settingsService;
            this.systemService = systemService;
        }

        public ICommand ChangeReminderDisabledCommand
        {
            get
            {
                // As with the login consent box, the argument is negated, so passing false sets
                // ReminderDisabled to true.
                changeReminderDisabledCommand = changeReminderDisabledCommand ?? new RelayCommand<bool>(disabled =>
                    {
                        ReminderDisabled = !disabled;
                    });
                return changeReminderDisabledCommand;
            }
        }

        public bool DisableReminderVisible
        {
            get
            {
                // The getter recomputes the value from settings on each read, so a value assigned
                // through the setter is replaced at the next read.
                disableReminderVisible = !settingsService.AppFirstStart;
                return disableReminderVisible;
            }
            set => Set(ref disableReminderVisible, value);
        }

        public ICommand NavigateToMyoPlusApp
        {
            get { return navigateToMyoPlusApp = navigateToMyoPlusApp ?? new AsyncCommand(async () => { await navigationService.NavigateTo("DevicesPage"); }, null, DebugExceptionHelper.OnException); }
        }

        public ICommand OpenMyoConnectUrlCommand
        {
            get { return openMyoConnectUrlCommand = openMyoConnectUrlCommand ?? new RelayCommand(() => { systemService.OpenUrlWithBrowser("https://connect.example"); }); }
        }


        public bool ReminderDisabled
        {
            get => reminderDisabled;
            set
            {
                // Settings are written before Set, so the preference is persisted even when the
                // value is unchanged and Set raises no notification.
                settingsService.MyEvvodorReminderDisabled = value;
                // The save is started but not awaited, so the property updates without waiting for
                // persistence to finish.
                settingsService.SaveChangesAsync();
                Set(ref reminderDisabled, value);
            }
        }
    }
}
