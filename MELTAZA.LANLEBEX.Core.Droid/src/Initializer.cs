/*
 * Hands the container to DIProvider, then registers the Android implementations of the dispatcher,
 * app version, metronome factory and trace services.
 */
using MELTAZA.LANLEBEX.Core.Droid.Timer;
using MELTAZA.LANLEBEX.Core.Droid.Trace;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Core.Droid
{
    public class Initializer
    {
        public static void Init(IDependencyRegistrationContainer diContainer)
        {
            DIProvider.Init(diContainer);
            
            // Each registration is skipped when its interface is already registered, so a type
            // registered before Init is kept.
            if (!diContainer.IsRegistered<IDispatcherService>())
                diContainer.Register<IDispatcherService, DispatcherService_Droid>();

            if (!diContainer.IsRegistered<IAppVersionService>())
                diContainer.Register<IAppVersionService, AppVersionService_Droid>();

            // Timer
            if (!diContainer.IsRegistered<IMetronomeFactory>())
                diContainer.Register<IMetronomeFactory, OBMetronomeFactory>();

            // Trace
            if (!diContainer.IsRegistered<ITrace>())
                diContainer.Register<ITrace, OBTrace_Droid>();
        }
    }
}
