using System;

namespace MELTAZA.LANLEBEX.Core.Trace
{
    public interface ITrace
    {
        void LogInfo(string message, string tag = null);

        void LogLine(string message, string tag = null);

        void LogWarning(string message, string tag = null);

        void LogError(string message, string tag = null);

        void LogException(Exception e, string tag = null);

        void SetIsLoggingGloballyEnabled(bool enabled);
    }
}
