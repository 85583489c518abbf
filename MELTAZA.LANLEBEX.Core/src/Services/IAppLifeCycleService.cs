using System;

namespace MELTAZA.LANLEBEX.Core.Services
{
    public interface IAppLifeCycleService
    {
        event EventHandler AppEnteringModeStart;

        event EventHandler AppEnteringModeSleep;

        event EventHandler AppEnteringModeResume;
    }
}
