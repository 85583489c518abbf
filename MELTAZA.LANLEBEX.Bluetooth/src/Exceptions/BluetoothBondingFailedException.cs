/*
 * Signals failed bonding; CanRebond stays null unless the thrower says whether rebonding is
 * possible.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Exceptions
{
    public class BluetoothBondingFailedException : Exception
    {
        public bool? CanRebond { get; }

        public BluetoothBondingFailedException(bool? canRebond = null)
            : base("Bluetooth bonding failed exception")
        {
            this.CanRebond = canRebond;
        }
    }
}
