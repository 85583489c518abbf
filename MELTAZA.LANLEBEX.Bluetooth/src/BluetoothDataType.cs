/*
 * Connection kinds a data source reports; Spp is zero, the default.
 */
namespace MELTAZA.LANLEBEX.Bluetooth
{
    public enum BluetoothDataType
    {
        Spp,
        TerminalIo
    }
}
