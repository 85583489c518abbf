// Stand-in for Microsoft.AppCenter.Crashes: handled errors are recorded to the trace.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation
    {
        AlwaysSend
    }

    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
            => AppCenter.Record("Error", $"{exception} {AppCenter.Format(properties)}");

        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
            => AppCenter.Record("UserConfirmation", userConfirmation.ToString());
    }
}
