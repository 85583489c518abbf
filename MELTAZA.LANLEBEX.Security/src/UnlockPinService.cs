namespace MELTAZA.LANLEBEX.Security
{
    /// <summary>
    /// Checks the clinician unlock PIN, an activation code issued by the maker for an application
    /// code and a user name. Its scheme is not part of this code base, so no PIN is accepted.
    /// </summary>
    public class UnlockPinService : IUnlockPinService
    {
        public UnlockPinResult CheckUnlockPin(string applicationCode, string userName, string unlockPin)
        {
            return UnlockPinResult.Invalid;
        }
    }
}
