/*
 * Sends the user to the reconnection modal page whenever the device service reports that the app
 * is offline or its driver is not initialized, and runs a virtual hook when that state turns true
 * again. OnResume subscribes to the state-change event and then checks the current state once, so
 * a page resumed while already offline still navigates. OnSuspend removes the handler. Event
 * callbacks are moved onto the UI thread through the dispatcher before they navigate or call
 * OnDriverInitialized, which subclasses override to react to a ready driver.
 */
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
        /// Read when the page resumes; its state changes are followed while the page is shown.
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
        }

        /// <summary>
        /// Declared async void because it overrides a void method, so callers cannot await the
        /// navigation started here.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            // Subscribed only while the page is shown, so a suspended page neither opens the
            // reconnection page nor reacts to a re-initialized driver.
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceService_AppIsOnlineAndDriverIsInitializedStateChanged;

            // The event reports only changes, so the current state is read here as well;
            // subscribing just before this check means a change that happens during the check
            // still reaches the handler.
            if (!deviceService.AppIsOnlineAndDriverIsInitialized)
            {
                await GotoReconnectionPageAsync();
            }
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged -= DeviceService_AppIsOnlineAndDriverIsInitializedStateChanged;
        }

        /// <summary>
        /// The bool is the new combined online-and-initialized state; the handler may run on any
        /// thread, so the work is sent to the UI thread before it navigates.
        /// </summary>
        private void DeviceService_AppIsOnlineAndDriverIsInitializedStateChanged(object sender, bool appIsOnline)
        {
            dispatcherService.InvokeOnUiThread(async () =>
                                               {
                                                   if (!appIsOnline)
                                                   {
                                                       await GotoReconnectionPageAsync();
                                                   }
                                                   else
                                                   {
                                                       OnDriverInitialized();
                                                   }
                                               });
        }

        /// <summary>
        /// Runs on the UI thread each time the state turns true while the page is shown; the
        /// default only traces, and the null-conditional call skips logging when trace is null.
        /// </summary>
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
