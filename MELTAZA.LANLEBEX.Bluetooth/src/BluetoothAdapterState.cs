/*
 * Adapter power states; Unknown is first, so it is the default value.
 */
namespace MELTAZA.LANLEBEX.Bluetooth
{
    public enum BluetoothAdapterState
    {
        Unknown,
        PoweredOff,
        PoweredOn,
    }
}
