/*
 * A Bluetooth data source with a settable flag for using an insecure RFCOMM socket.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.Classic
{
    public interface IBluetoothSppDataSource : IBluetoothDataSource
    {
        bool UseInsecureRfcommSocket { get; set; }
    }
}
