using System.Linq;

namespace BrivaNex.TaskHandling
{
  /// <summary>
  /// The different results, which to be expected from running a task
  /// </summary>
  public enum TaskResultType
  {
    /// <summary>
    /// Zero is the default value, so an unset result is Undefined. Success follows as 1, so it is
    /// never the default.
    /// </summary>
    Undefined = 0,
		/// <summary>
		/// The command eas exedcuted correctly
		/// </summary>
    Success,
		/// <summary>
		/// some error during executing the command
		/// </summary>
    Failed,
		/// <summary>
		/// The command could not we executed - issuing and error reason
		/// </summary>
    FailedWithErrorCode,
		/// <summary>
		/// The command timed out 
		/// </summary>
    TimedOut
  }
}
