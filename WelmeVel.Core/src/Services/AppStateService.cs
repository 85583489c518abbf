/*
 * Holds app-wide state behind IAppStateService: a settable mode flag that starts false, a public
 * scale constant and a device service reference supplied at construction.
 */
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.Services
{
    public class AppStateService : IAppStateService
    {
        #region Constants

         public const float MIN_NORM_SCALE = 0.3f;

        #endregion
        readonly IMyonicDeviceService deviceService;

        #region Public Properties
     
        public bool IsBebionicMode { get; set; } = false;

        #endregion

        public AppStateService(IMyonicDeviceService deviceService)
        {
            this.deviceService = deviceService;
       
        }
    }
}
