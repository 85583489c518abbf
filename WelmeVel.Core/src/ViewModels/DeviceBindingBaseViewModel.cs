/*
 * Base for the device-binding pages. It gives them one cancel path, used both by a command and by
 * the hardware back button. Cancelling clears the selected device when the app is offline, the
 * driver is not initialized, or the prosthesis is not configured. It then pops the navigation
 * stack back to the devices page. Subclasses can turn cancelling off with CanCancelDeviceBinding.
 */
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.ViewModels
{
    public class DeviceBindingBaseViewModel : BaseViewModel
    {
        private AsyncCommand cancelDeviceBindingCommand;
        private readonly IMyonicDeviceService deviceService;
        private readonly INavigationServiceExtension navigationServiceExtension;
        protected readonly IOBNavigationService navigationService;
        /// <summary>
        /// Guards against a second cancel, for example a back press while the command is still
        /// running.
        /// </summary>
        private bool isCancelling = false;

        /// <summary>
        /// When a subclass sets this to false, a cancel only sets and clears the guard flag.
        /// </summary>
        protected bool CanCancelDeviceBinding { get; set; } = true;

        public DeviceBindingBaseViewModel(IMyonicDeviceService deviceService, INavigationServiceExtension navigationServiceExtension, IOBNavigationService navigationService, ITrace trace, IOBDialogService dialogService) : base(dialogService, trace)
        {
            this.deviceService = deviceService;
            this.navigationServiceExtension = navigationServiceExtension;
            this.navigationService = navigationService;
        }

        public AsyncCommand CancelDeviceBindingCommand => cancelDeviceBindingCommand ??= new AsyncCommand(CancelDeviceBindingAsync);

        /// <summary>
        /// Starts the cancel without awaiting it and always returns true.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            CancelDeviceBindingAsync();
            return true;
        }

        protected async Task CancelDeviceBindingAsync()
        {
            if (isCancelling)
            {
                return;
            }

            isCancelling = true;

            if (CanCancelDeviceBinding)
            {
                // Offline, or driver not ready: the selection is cleared. Otherwise it is cleared
                // only when the prosthesis reports that it is not configured, so a configured
                // device stays selected.
                if (!deviceService.AppIsOnlineAndDriverIsInitialized)
                {
                    await deviceService.SetSelectedDevice(null);
                }
                else if (!deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.ProsthesisIsConfigured)
                {
                    await deviceService.SetSelectedDevice(null);
                }

                // Runs whether or not the device was cleared, returning to DevicesPage.
                await navigationServiceExtension.PopNavigationStackUntilPageKey(nameof(PageIndices.DevicesPage));
            }

            isCancelling = false;
        }
    }
}
