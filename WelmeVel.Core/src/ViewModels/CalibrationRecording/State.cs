namespace WelmeVel.Core.ViewModels.CalibrationRecording
{
    /// <summary>
    /// States of a calibration recording session.
    /// </summary>
    public enum State
    {
        Idle,
        Starting,
        Prepare,
        Paused,
        Recording,
        Finishing,
        Error,
        Aborting
    }

    public enum Trigger
    {
        Abort,
        ButtonPressed,
        RemainingClassesToRecordNotZero,
        RemainingClassesToRecordZero,
        RemainingPreparationTimeZero,
        RemainingPreparationTimeNotZero,
        FinishedSuccessful,
        FinishedWithError,
        Reset,
        AbortFinished
    }
}
