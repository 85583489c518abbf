/*
 * TIO operation modes; BondableFunctional is 0x10, not 2.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public enum TioOperationMode
    {
        BondingOnly = 0,
        Functional = 1,
        BondableFunctional = 0x10,
    }
}
