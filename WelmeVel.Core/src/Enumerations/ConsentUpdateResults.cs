namespace WelmeVel.Core.Enumerations
{
    public enum ConsentUpdateResults
    {
        Unknown,
        Declined,
        Error,
        Canceled,
        Updated,
        // the same answer: HandleConsentAsync answers a declined consent with Revoked, BackgroundService reads Declined
        Revoked = Declined
    }
}
