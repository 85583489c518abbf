/*
 * Runs an action on the Android main thread, calling it directly when already there and otherwise
 * posting it through the application synchronization context.
 */
using System;
using Android.App;
using Android.OS;
using System.Threading;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core;

namespace MELTAZA.LANLEBEX.Core.Droid.Services
{
    public class DispatcherService_Droid : IDispatcherService
    {
        #region Public Methods
        public void InvokeOnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
            }
            else
            {
                // Post returns at once, before the action has run.
                Application.SynchronizationContext.Post((_) => { action(); }, null);
            }
        }
        #endregion
    }
}
