/*
 * Turns Android Bluetooth broadcasts into typed events. RegisterReceiver builds one intent filter
 * for adapter state, discovery finished, device found and bond state changes, and registers it on
 * the application context. OnReceive then maps each intent's extras into the library's own state
 * types before raising the matching event. IsRegistered records whether the receiver is currently
 * registered, so callers can unregister only when a registration happened.
 */
using Android.Bluetooth;
using Android.Content;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    /// <summary>
    /// Carries the device found during a scan to subscribers.
    /// </summary>
    internal delegate void DeviceDiscoveredEventHandler(object sender, BluetoothDevice device);

    /// <summary>
    /// Receives the Bluetooth broadcasts (adapter state, discovery, bond state) on the app context
    /// while registered, and raises them as events.
    /// </summary>
    internal class BluetoothBroadcastReceiver : BroadcastReceiver
    {
        public event EventHandler<DeviceBondStateChangedEventArgs> DeviceBondingStateChanged;
        public event DeviceDiscoveredEventHandler DeviceDiscovered;
        public event EventHandler DiscoveryFinished;
        public event EventHandler<BluetoothStateChangedEventArgs> AdapterStateChanged;

        /// <summary>
        /// Set only by the two methods below; Android rejects unregistering a receiver that is not
        /// registered, so callers check this first.
        /// </summary>
        public bool IsRegistered { get; private set; }

        public void RegisterReceiver()
        {
            var filter = new IntentFilter(BluetoothAdapter.ActionStateChanged);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            filter.AddAction(BluetoothDevice.ActionFound);
            filter.AddAction(BluetoothDevice.ActionBondStateChanged);
            // Uses the application context rather than the context passed to OnReceive, so the
            // registration stays until UnregisterReceiver is called.
            Android.App.Application.Context.RegisterReceiver(this, filter);
            IsRegistered = true;
        }

        public void UnregisterReceiver()
        {
            Android.App.Application.Context.UnregisterReceiver(this);
            IsRegistered = false;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case BluetoothAdapter.ActionStateChanged:
                    // A missing extra defaults to Off, which is reported as PoweredOff.
                    var state = (State)intent.GetIntExtra(BluetoothAdapter.ExtraState, (int)State.Off);
                    // Only the settled states are reported; turning on/off is still off.
                    AdapterStateChanged?.Invoke(this, new BluetoothStateChangedEventArgs(state == State.On ? BluetoothAdapterState.PoweredOn : BluetoothAdapterState.PoweredOff));
                    break;
                case BluetoothAdapter.ActionDiscoveryFinished:
                    DiscoveryFinished?.Invoke(this, EventArgs.Empty);
                    break;
                case BluetoothDevice.ActionFound:
                    DeviceDiscovered?.Invoke(this, (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice));
                    break;
                case BluetoothDevice.ActionBondStateChanged:
                    var oldState = (Bond)intent.GetIntExtra(BluetoothDevice.ExtraPreviousBondState, (int)Bond.None);
                    var newState = (Bond)intent.GetIntExtra(BluetoothDevice.ExtraBondState, (int)Bond.None);
                    // The device argument is always null, so subscribers learn only the old and
                    // new states. A missing extra defaults to None, which a subscriber may read as
                    // cancelled pairing.
                    DeviceBondingStateChanged?.Invoke(this, new DeviceBondStateChangedEventArgs(null, oldState.ToBluetoothBondState(), newState.ToBluetoothBondState()));
                    break;
            }
        }
    }
}
