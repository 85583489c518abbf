using System.Threading.Tasks;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    public class ReconnectionBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Kept only to read AppIsOnlineAndDriverIsInitialized when the page resumes.
        /// </summary>
        private readonly IMyonicDeviceService deviceService;
        private readonly IDispatcherService dispatcherService;
        private readonly INavigationServiceExtension navigationServiceExtension;

        public ReconnectionBaseViewModel(INavigationServiceExtension navigationServiceExtension, IMyonicDeviceService deviceService,
                                         IDispatcherService dispatcherService, ITrace trace,
                                         IOBDialogService dialogService) : base(dialogService, trace)
        {
            this.navigationServiceExtension = navigationServiceExtension;
            this.deviceService = deviceService;
            this.dispatcherService = dispatcherService;

            // Subscribed for the whole lifetime of the view model, not only while the page is
            // shown, so state changes are also handled while it is suspended.
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceService_AppIsOnlineAndDriverIsInitializedStateChanged;
        }

        /// <summary>
        /// async void because it overrides a void lifecycle hook. The reconnection check runs after
        /// the base resume logic.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            // Covers a connection that dropped while the page was not listening, since no
            // state-change event will come for it.
            if (!deviceService.AppIsOnlineAndDriverIsInitialized)
            {
                await GotoReconnectionPageAsync();
            }
        }

        private void DeviceService_AppIsOnlineAndDriverIsInitializedStateChanged(object sender, bool appIsOnline)
        {
            // The event may come from a non-UI thread. Navigation and the derived-class hook must
            // run on the UI thread.
            dispatcherService.InvokeOnUiThread(async () =>
                                               {
                                                   if (!appIsOnline)
                                                   {
                                                       await GotoReconnectionPageAsync();
                                                   }
                                                   else
                                                   {
                                                       // Derived classes override OnDriverInitialized to
                                                       // reload device data once the device is back online.
                                                       OnDriverInitialized();
                                                   }
                                               });
        }

        protected virtual void OnDriverInitialized()
        {
            trace?.LogLine("Virtual ReconnectionBaseViewModel.OnInitialized()");
        }

        private async Task GotoReconnectionPageAsync()
        {
            await navigationServiceExtension.GoToReconnectionModalPageAsync();
        }
    }
}
