namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    /// <summary>
    /// The answer a dialog reports. Names that stand for the same answer share a value:
    /// the first (action) button, the second (cancel) button, a refusal, an abort.
    /// Cancel is the default value.
    /// </summary>
    public enum DialogResult
    {
        Cancel = 0,
        None = Cancel,
        Button2 = Cancel,

        Ok = 1,
        OK = Ok,
        Yes = Ok,
        Success = Ok,
        Affirmative = Ok,
        Confirmed = Ok,
        Button1 = Ok,

        No = 2,
        Declined = No,
        Cancelled = No,

        Negative = 3,
        Abort = Negative,

        Timeout = 4
    }
}
