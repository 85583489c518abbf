/*
 * Backs the reconnection modal page and closes it once the device service reports the app online
 * with its driver initialized. The state-change event is handled only between OnResume and
 * OnSuspend, and a true value pops the page on the UI thread. A false value is ignored, so the
 * page stays up. The command lets the user leave for the devices page instead of waiting.
 */
using System;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    public class ReconnectionViewModel : BaseViewModel
    {
        private readonly IOBNavigationService navigationService;
        private readonly IDispatcherService dispatcherService;
        private readonly IMyonicDeviceService deviceService;
        private AsyncCommand navigateToBtConnectionCommand;

        public ReconnectionViewModel(ITrace trace,
                                     IOBNavigationService navigationService,
                                     IDispatcherService dispatcherService,
                                     IMyonicDeviceService deviceService,
                                     IOBDialogService dialogService) : base(dialogService, trace)
        {
            this.navigationService = navigationService;
            this.dispatcherService = dispatcherService;
            this.deviceService = deviceService;
        }

        /// <summary>
        /// Created on first read and reused afterwards; an exception from the navigation goes to
        /// DebugExceptionHelper.OnException instead of the caller.
        /// </summary>
        public AsyncCommand NavigateToBtConnectionCommand =>
            navigateToBtConnectionCommand ?? (navigateToBtConnectionCommand = new AsyncCommand(NavigateToBtConnection, onException: DebugExceptionHelper.OnException));

        /// <summary>
        /// Both steps are awaited in turn, so GoBack is issued only after the navigation to
        /// DevicesPage has finished.
        /// </summary>
        private async Task NavigateToBtConnection()
        {
            await navigationService.NavigateTo("DevicesPage");
            await navigationService.GoBack();
        }

        /// <summary>
        /// Only a true value acts; the pop is dispatched to the UI thread because the event may be
        /// raised on another thread.
        /// </summary>
        private void DeviceServiceAppIsOnlineAndDriverIsInitializedStateChanged(object sender, bool appIsOnline)
        {
            dispatcherService.InvokeOnUiThread(async () =>
                                               {
                                                   if (appIsOnline)
                                                   {
                                                       await navigationService.GoBack();
                                                   }
                                               });
        }

        public override void OnResume()
        {
            base.OnResume();
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceServiceAppIsOnlineAndDriverIsInitializedStateChanged;
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged -= DeviceServiceAppIsOnlineAndDriverIsInitializedStateChanged;
        }

    }
}
