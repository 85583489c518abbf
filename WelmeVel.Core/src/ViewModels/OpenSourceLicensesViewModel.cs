/*
 * Backs the open-source licenses page. Its only action is an OK command, created on first read,
 * that returns to the previous page.
 */
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Core.Helper;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    public class OpenSourceLicensesViewModel : BaseViewModel
    {
        readonly IOBNavigationService navService;
        IAsyncCommand okCommand;

        public OpenSourceLicensesViewModel(IOBNavigationService navService, ITrace trace, IOBDialogService dialogService) : base(dialogService, trace)
        {
            this.navService = navService;
        }

        public IAsyncCommand OkCommand
        {
            get { return okCommand = okCommand ?? new AsyncCommand(ExecuteNavigate, null, DebugExceptionHelper.OnException); }
        }

        async Task ExecuteNavigate()
        {
            // Uses the navigation back stack, so it returns to whichever page opened this one.
            await navService.GoBack();
        }
    }
}
