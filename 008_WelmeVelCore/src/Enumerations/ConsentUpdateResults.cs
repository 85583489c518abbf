namespace WelmeVel.Core.Enumerations
{
    public enum ConsentUpdateResults
    {
        Unknown,
        Declined,
        Error,
        Canceled,
        Updated,
        Revoked
    }
}
