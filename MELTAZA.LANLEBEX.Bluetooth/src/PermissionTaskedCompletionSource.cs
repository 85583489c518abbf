/*
 * Adds a restartable stopwatch and an optional async callback to TaskCompletionSource; the
 * callback is only stored and exposed here, never invoked.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Bluetooth
{
    public class PermissionTaskedCompletionSource<T> : TaskCompletionSource<T>
    {
        /// <summary>
        /// Null when the parameterless constructor is used, so ShowPermissionExplanationFunction
        /// then returns null.
        /// </summary>
        private readonly System.Func<System.Threading.Tasks.Task<bool>> permissionBlockedFunction;
        private readonly Stopwatch stopwatch = new Stopwatch();

        public PermissionTaskedCompletionSource()
        {
        }

        public PermissionTaskedCompletionSource(Func<Task<bool>> permissionBlockedFunction)
            : this()
        {
            this.permissionBlockedFunction = permissionBlockedFunction;
        }

        public void StartTimer()
        {
            // Reset before Start, so each run times from zero instead of adding to earlier runs.
            this.stopwatch.Reset();
            this.stopwatch.Start();
        }

        public void StopTimer()
        {
            this.stopwatch.Stop();
        }

        /// <summary>
        /// Also readable while running; zero before StartTimer.
        /// </summary>
        public long ElapsedMilliseconds => this.stopwatch.ElapsedMilliseconds;

        public Func<Task<bool>> ShowPermissionExplanationFunction => permissionBlockedFunction;
    }
}
