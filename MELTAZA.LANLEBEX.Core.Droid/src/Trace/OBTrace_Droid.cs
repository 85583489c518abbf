/*
 * Writes trace messages to the Android log as the platform implementation of OBTraceBase. Log
 * drops a message when global logging is off or the tag or message is empty, then picks an Android
 * Log method by message type and calls it. The obsolete Output and LogMethod both end in Log,
 * LogMethod after composing text from a method taken from the stack trace.
 */
using System;
using System.Diagnostics;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Core.Droid.Trace
{
    public sealed class OBTrace_Droid : OBTraceBase
    {
        #region Constructor
        public OBTrace_Droid()
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Selects the Android log method that matches the message type
        /// </summary>
        /// <param name="messageType"></param>
        /// <returns></returns>
        private Func<string, string, int> GetLogMethodForMessageType(LogMessageType messageType)
        {
            // A message type not listed below leaves this null, and Log then writes nothing.
            Func<string, string, int> method = null;
            switch (messageType)
            {
                case LogMessageType.Critical:
                    method = Android.Util.Log.Info;
                    break;
                case LogMessageType.Error:
                    method = Android.Util.Log.Error;
                    break;
                case LogMessageType.Info:
                    method = Android.Util.Log.Info;
                    break;
                case LogMessageType.Warning:
                    method = Android.Util.Log.Warn;
                    break;
            }
            return method;
        }

        #endregion

        #region Overrides
        [Obsolete("Renamed to Log. This will be removed in future versions of the library")]
        public override void Output(string tag, string message, LogMessageType type)
        {
           Log(tag,message,type);
        }

        public override void Log(string tag, string message, LogMessageType type)
        {
            if (!IsLoggingGloballyEnabled)
                return;

            // A null or empty tag or message is dropped silently, not logged.
            if (string.IsNullOrEmpty(tag) || string.IsNullOrEmpty(message))
                return;

            var method = GetLogMethodForMessageType(type);
            // The int returned by the Android log call is discarded.
            method?.Invoke(tag, message);
        }

#pragma warning disable CS0809 // Obsolete member overrides non-obsolete member
        /// <summary>
        /// Logs the method, parameters and additional info.
        /// </summary>        
        /// <param name='additionalInfo'>
        /// Additional info that you may want to log with the method, for example, system parameters.
        /// </param>
        /// <param name='tag'>
        /// The tag parameter for the logger.
        /// </param>
        [Obsolete("Method removed, use LogMethodFullName instead. This will be removed in future versions of the library")]
        public override void LogMethod(string additionalInfo, string tag)
#pragma warning restore CS0809 // Obsolete member overrides non-obsolete member
        {
            // Frame 0 is LogMethod and frame 1 its caller, so frame 2 is the caller's caller; the
            // null-conditional passes null to the composer when the stack has fewer frames.
            var method = Composer.ComposeFromMethodInfo(new StackTrace().GetFrame(2)?.GetMethod(), additionalInfo);
            // Going through Output means the composed text meets the same global-flag and empty
            // checks in Log.
            Output(tag, method, LogMessageType.Info);
        }
        #endregion
    }
}
