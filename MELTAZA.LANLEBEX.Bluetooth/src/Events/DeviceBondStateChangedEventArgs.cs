/*
 * Event data for a device's bond-state change, holding the device with its old and new states, all
 * read-only after construction.
 */
using System;
using MELTAZA.LANLEBEX.Bluetooth.TIO;

namespace MELTAZA.LANLEBEX.Bluetooth.Events
{
    public class DeviceBondStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The old state comes before the new one, so swapping the arguments reverses the reported
        /// transition.
        /// </summary>
        public DeviceBondStateChangedEventArgs(
            IBluetoothDataSource device,
            BluetoothBondState oldState,
            BluetoothBondState newState)
        {
            this.Device = device;
            this.OldState = oldState;
            this.NewState = newState;
        }

        public IBluetoothDataSource Device { get; }

        public BluetoothBondState NewState { get; }
        public BluetoothBondState OldState { get; }
    }
}
