using System;
using System.Diagnostics;
using Microsoft.AppCenter.Crashes;

namespace WelmeVel.Core.Helper
{
    /// <summary>
    /// Receives the exceptions of commands and fire-and-forget tasks, which nothing else catches.
    /// </summary>
    public static class DebugExceptionHelper
    {
        public static void OnException(Exception exception)
        {
            Debug.WriteLine(exception);
            Crashes.TrackError(exception);
        }
    }
}
