/*
 * Signals that PIN code entry was cancelled, carrying only a fixed message.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Exceptions
{
    public class BluetoothPinEntryCancleledException : Exception
    {
        public BluetoothPinEntryCancleledException()
            : base("The user canceled the pin code entry dialog")
        {
        }
    }
}
