namespace WelmeVel.Core.Enumerations
{
    /// <summary>
    /// Clinician (OT) login state; LoggedInTr is the logged-in clinician.
    /// </summary>
    public enum UserLoginState
    {
        None,
        Failed,
        LoggedInTr
    }
}
