/*
 * Event data for an adapter state change, holding only the new state, fixed at construction.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Events
{
    public class BluetoothStateChangedEventArgs : EventArgs
    {
        public BluetoothStateChangedEventArgs(BluetoothAdapterState newState)
        {
            this.NewState = newState;
        }

        public BluetoothAdapterState NewState { get; }
    }
}
