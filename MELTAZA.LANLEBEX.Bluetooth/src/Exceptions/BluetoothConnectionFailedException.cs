/*
 * Signals a failed connection, with a fixed message and no extra data.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Exceptions
{
    public class BluetoothConnectionFailedException : Exception
    {
        public BluetoothConnectionFailedException()
            : base("Bluetooth connection failed exception")
        {
        }
    }
}
