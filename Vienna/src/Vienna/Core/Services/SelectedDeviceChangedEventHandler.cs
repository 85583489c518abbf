/*
 * Callback signature for selected-device changes, passing sender and new device.
 */
using Vienna.Core.Model;

namespace Vienna.Core.Services
{
    public delegate void SelectedDeviceChangedEventHandler(object sender, ObDevice selectedDevice);
}
