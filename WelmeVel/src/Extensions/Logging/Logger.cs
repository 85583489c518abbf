using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Extensions.Logging
{
    /// <summary>
    /// Writes to the registered trace; nothing is written before a trace is registered.
    /// </summary>
    public static class Logger
    {
        public static void LogInformational(string message)
        {
            if (SimpleIoc.Default.IsRegistered<ITrace>())
            {
                SimpleIoc.Default.GetInstance<ITrace>().LogInfo(message);
            }
        }
    }
}
