/*
 * Adds scan start and stop failure events and a settable insecure-RFCOMM flag to the Bluetooth
 * manager.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Classic
{
    public interface IBluetoothClassicManager : IBluetoothManager
    {
        event EventHandler StartScanFailed;

        event EventHandler StopScanFailed;

        bool UseInsecureRfcommSocketDefaultSetting { get; set; }
    }
}
