using Android.Bluetooth;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    public static class BondExtensions
    {
        public static BluetoothBondState ToBluetoothBondState(this Bond bond)
        {
            switch (bond)
            {
                case Bond.None:
                    return BluetoothBondState.None;
                case Bond.Bonding:
                    return BluetoothBondState.Bonding;
                case Bond.Bonded:
                    return BluetoothBondState.Bonded;
                default:
                    return BluetoothBondState.Unknown;
            }
        }
    }
}
