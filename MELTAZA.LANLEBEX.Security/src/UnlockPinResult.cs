namespace MELTAZA.LANLEBEX.Security
{
    /// <summary>
    /// The mode an unlock PIN opens; Invalid when it opens none.
    /// </summary>
    public enum UnlockPinResult
    {
        Invalid = 0,
        UMode,
        OTMode
    }
}
