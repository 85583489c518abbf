using System;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Core.Services
{
    /// <summary>
    /// The app reports its start, sleep and resume here; services listen to the events.
    /// </summary>
    public class AppLifeCycleService : IAppLifeCycleService
    {
        private readonly ITrace trace;

        public AppLifeCycleService(ITrace trace)
        {
            this.trace = trace;
        }

        public event EventHandler AppEnteringModeStart;

        public event EventHandler AppEnteringModeSleep;

        public event EventHandler AppEnteringModeResume;

        public void AppEnterModeStart()
        {
            trace?.LogInfo("AppLifeCycleService: start");
            AppEnteringModeStart?.Invoke(this, EventArgs.Empty);
        }

        public void AppEnterModeSleeping()
        {
            trace?.LogInfo("AppLifeCycleService: sleep");
            AppEnteringModeSleep?.Invoke(this, EventArgs.Empty);
        }

        public void AppEnterModeResuming()
        {
            trace?.LogInfo("AppLifeCycleService: resume");
            AppEnteringModeResume?.Invoke(this, EventArgs.Empty);
        }
    }
}
