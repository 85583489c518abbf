/*
 * Reuses ReconnectionViewModel's behaviour unchanged: it forwards the five injected services, in
 * the same order, to that base constructor and declares no members of its own.
 */
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using WelmeVel.Core.Services.Interfaces;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
	public class DataTestViewModel : ReconnectionViewModel
    {
      
		#region constructor
		public DataTestViewModel(ITrace trace, 
			IOBNavigationService navigationService, 
			IDispatcherService dispatcherService,
            IMyonicDeviceService deviceService,
			IOBDialogService dialogService) : base(trace, navigationService, dispatcherService, deviceService, dialogService)
        {
		}
		#endregion
	}
}
