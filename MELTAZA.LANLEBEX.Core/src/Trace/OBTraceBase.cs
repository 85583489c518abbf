using System;

namespace MELTAZA.LANLEBEX.Core.Trace
{
    /// <summary>
    /// Formats every trace call into a tagged message of one type and hands it to the platform's Log.
    /// </summary>
    public abstract class OBTraceBase : ITrace
    {
        public const string DefaultTag = "MELTAZA";

        protected bool IsLoggingGloballyEnabled { get; private set; } = true;

        public abstract void Log(string tag, string message, LogMessageType type);

        [Obsolete("Renamed to Log. This will be removed in future versions of the library")]
        public virtual void Output(string tag, string message, LogMessageType type)
        {
            Log(tag, message, type);
        }

        public virtual void LogMethod(string additionalInfo, string tag)
        {
            Log(tag ?? DefaultTag, Composer.ComposeFromMethodInfo(new System.Diagnostics.StackTrace().GetFrame(1)?.GetMethod(), additionalInfo), LogMessageType.Info);
        }

        public void LogInfo(string message, string tag = null) => Log(tag ?? DefaultTag, message, LogMessageType.Info);

        public void LogLine(string message, string tag = null) => Log(tag ?? DefaultTag, message, LogMessageType.Debug);

        public void LogWarning(string message, string tag = null) => Log(tag ?? DefaultTag, message, LogMessageType.Warning);

        public void LogError(string message, string tag = null) => Log(tag ?? DefaultTag, message, LogMessageType.Error);

        public void LogException(Exception e, string tag = null)
        {
            if (e == null)
            {
                return;
            }

            Log(tag ?? DefaultTag, $"{e.GetType().FullName}: {e.Message}{Environment.NewLine}{e.StackTrace}", LogMessageType.Critical);
        }

        public void SetIsLoggingGloballyEnabled(bool enabled)
        {
            IsLoggingGloballyEnabled = enabled;
        }
    }
}
