/*
 * Adds a read-only Advertisement string and a settable Rssi to a data source.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public interface ITioDataSource : IBluetoothDataSource
    {
        string Advertisement { get; }
        int Rssi { get; set; }
    }
}
