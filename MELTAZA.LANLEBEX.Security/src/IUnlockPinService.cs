namespace MELTAZA.LANLEBEX.Security
{
    public interface IUnlockPinService
    {
        UnlockPinResult CheckUnlockPin(string applicationCode, string userName, string unlockPin);
    }
}
