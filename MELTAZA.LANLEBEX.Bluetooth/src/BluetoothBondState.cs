/*
 * Bond states used by data sources and bond-change events; Unknown is the zero default.
 */
namespace MELTAZA.LANLEBEX.Bluetooth
{
    public enum BluetoothBondState
    {
        Unknown,
        None,
        Bonding,
        Bonded
    }
}
