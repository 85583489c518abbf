using Android.Bluetooth;
using Android.Content;
using MELTAZA.LANLEBEX.Bluetooth.Events;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    /// <summary>
    /// Carries the device found during a scan to subscribers.
    /// </summary>
    internal delegate void DeviceDiscoveredEventHandler(object sender, BluetoothDevice device);
}
