using System;

namespace MELTAZA.LANLEBEX.Core.Services
{
    public interface IDispatcherService
    {
        void InvokeOnUiThread(Action action);
    }
}
