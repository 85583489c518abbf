// Stand-in for Android.Bluetooth (Mono.Android): the adapter (on/off, discovery, bonded devices)
// and remote devices with RFCOMM sockets. The devices in range are put there by the host
// (BluetoothRadio), e.g. the simulated prosthesis.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.Bluetooth
{
    public enum State
    {
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13,
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12,
    }

    public enum BluetoothDeviceType
    {
        Classic = 1,
        Dual = 3,
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";
        public const string ExtraPreviousState = "android.bluetooth.adapter.extra.PREVIOUS_STATE";

        /// <summary>How long an inquiry runs, as on a phone.</summary>
        public static TimeSpan DiscoveryDuration { get; set; } = TimeSpan.FromSeconds(12);

        private readonly object sync = new object();
        private CancellationTokenSource discovery;

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public State State { get; private set; } = State.On;
        public bool IsEnabled => State == State.On;

        public ICollection<BluetoothDevice> BondedDevices =>
            IsEnabled ? BluetoothRadio.Known.Where(d => d.BondState == Bond.Bonded).ToList() : new List<BluetoothDevice>();

        public bool Enable()
        {
            if (State != State.Off)
                return State == State.On;
            SetState(State.TurningOn);
            SetState(State.On);
            return true;
        }

        /// <summary>Turning the radio off drops every connection.</summary>
        public bool Disable()
        {
            if (State != State.On)
                return State == State.Off;
            CancelDiscovery();
            SetState(State.TurningOff);
            BluetoothRadio.CloseAllLinks();
            SetState(State.Off);
            return true;
        }

        /// <summary>
        /// Starts an inquiry: each device in range is reported once as found, then discovery
        /// finishes after DiscoveryDuration unless cancelled.
        /// </summary>
        public bool StartDiscovery()
        {
            CancellationTokenSource cts;
            lock (sync)
            {
                if (!IsEnabled)
                    return false;
                CancelDiscoveryLocked();
                discovery = cts = new CancellationTokenSource();
            }
            Broadcast(new Intent(ActionDiscoveryStarted));
            Task.Run(async () =>
            {
                try
                {
                    foreach (var device in BluetoothRadio.InRange())
                    {
                        await Task.Delay(300, cts.Token);
                        Broadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, device));
                    }
                    await Task.Delay(DiscoveryDuration, cts.Token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
                lock (sync)
                {
                    if (discovery != cts)
                        return;
                    discovery = null;
                }
                Broadcast(new Intent(ActionDiscoveryFinished));
            });
            return true;
        }

        public bool CancelDiscovery()
        {
            bool wasRunning;
            lock (sync)
                wasRunning = CancelDiscoveryLocked();
            if (wasRunning)
                Broadcast(new Intent(ActionDiscoveryFinished));
            return IsEnabled;
        }

        private bool CancelDiscoveryLocked()
        {
            if (discovery == null)
                return false;
            discovery.Cancel();
            discovery = null;
            return true;
        }

        private void SetState(State state)
        {
            var previous = State;
            State = state;
            Broadcast(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)state).PutExtra(ExtraPreviousState, (int)previous));
        }

        internal static void Broadcast(Intent intent) => Application.Context?.SendBroadcast(intent);
    }
}
