// Stand-in for Android.Bluetooth.BluetoothDevice and BluetoothSocket (Mono.Android): a remote
// device, its bond, and RFCOMM sockets whose streams reach the device the host put in range.
using System;
using System.IO;
using System.Threading;
using Android.Content;

namespace Android.Bluetooth
{
    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";

        internal BluetoothDevice(string address, string name, BluetoothDeviceType type)
        {
            Address = address;
            Name = name;
            Type = type;
        }

        public string Address { get; }
        public string Name { get; internal set; }
        public BluetoothDeviceType Type { get; }
        public Bond BondState { get; private set; } = Bond.None;

        /// <summary>Pairs with the device; the user confirms the system pairing dialog.</summary>
        public bool CreateBond()
        {
            if (BondState != Bond.None || !BluetoothAdapter.DefaultAdapter.IsEnabled || !BluetoothRadio.IsInRange(this))
                return false;
            SetBondState(Bond.Bonding);
            SetBondState(Bond.Bonded);
            return true;
        }

        internal void SetBondState(Bond state)
        {
            var previous = BondState;
            BondState = state;
            BluetoothAdapter.Broadcast(new Intent(ActionBondStateChanged).PutExtra(ExtraDevice, this)
                .PutExtra(ExtraBondState, (int)state).PutExtra(ExtraPreviousBondState, (int)previous));
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this, true);
        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this, false);

        public override string ToString() => Address;
    }

    public sealed class BluetoothSocket : Java.Lang.Object, IDisposable
    {
        // An RFCOMM connection takes about a second and a half to come up.
        private static readonly TimeSpan ConnectDuration = TimeSpan.FromSeconds(1.5);
        private readonly bool secure;
        private RfcommLink link;

        internal BluetoothSocket(BluetoothDevice device, bool secure)
        {
            RemoteDevice = device;
            this.secure = secure;
        }

        public BluetoothDevice RemoteDevice { get; }
        public Stream InputStream => link?.AppInput;
        public Stream OutputStream => link?.AppOutput;

        /// <summary>
        /// Blocks until connected (ConnectDuration); a secure socket to an unpaired device pairs first. Throws
        /// Java.IO.IOException when the radio is off or the device is out of range.
        /// </summary>
        public void Connect()
        {
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                throw new Java.IO.IOException("Bluetooth is off");
            if (!BluetoothRadio.IsInRange(RemoteDevice))
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            if (secure && RemoteDevice.BondState != Bond.Bonded)
                RemoteDevice.CreateBond();
            Thread.Sleep(ConnectDuration);
            link = BluetoothRadio.Open(RemoteDevice);
        }

        public void Close() => link?.Close();

        void IDisposable.Dispose() => Close();
    }

    /// <summary>
    /// The radio neighbourhood (stand-in only): the host puts remote devices in range with a
    /// handler that serves each RFCOMM connection on its own thread, reading what the app sends
    /// from the first stream and writing its answers to the second.
    /// </summary>
    public static class BluetoothRadio
    {
        private static readonly object sync = new object();
        private static readonly System.Collections.Generic.List<BluetoothDevice> known = new System.Collections.Generic.List<BluetoothDevice>();
        private static readonly System.Collections.Generic.Dictionary<BluetoothDevice, Action<Stream, Stream>> inRange = new System.Collections.Generic.Dictionary<BluetoothDevice, Action<Stream, Stream>>();
        private static readonly System.Collections.Generic.List<RfcommLink> links = new System.Collections.Generic.List<RfcommLink>();

        public static BluetoothDevice Add(string address, string name, BluetoothDeviceType type, Action<Stream, Stream> serve)
        {
            lock (sync)
            {
                var device = known.Find(d => d.Address == address);
                if (device == null)
                    known.Add(device = new BluetoothDevice(address, name, type));
                // A device at a known address answers with its current name.
                device.Name = name;
                inRange[device] = serve;
                return device;
            }
        }

        /// <summary>The device leaves range (or is switched off): its connections drop.</summary>
        public static void Remove(string address)
        {
            RfcommLink[] dropped;
            lock (sync)
            {
                var device = known.Find(d => d.Address == address);
                if (device != null)
                    inRange.Remove(device);
                dropped = links.FindAll(l => l.Device == device).ToArray();
            }
            foreach (var l in dropped)
                l.Close();
        }

        internal static System.Collections.Generic.List<BluetoothDevice> Known { get { lock (sync) return new System.Collections.Generic.List<BluetoothDevice>(known); } }
        internal static System.Collections.Generic.List<BluetoothDevice> InRange() { lock (sync) return new System.Collections.Generic.List<BluetoothDevice>(inRange.Keys); }
        internal static bool IsInRange(BluetoothDevice device) { lock (sync) return inRange.ContainsKey(device); }

        internal static RfcommLink Open(BluetoothDevice device)
        {
            Action<Stream, Stream> serve;
            var link = new RfcommLink(device);
            lock (sync)
            {
                if (!inRange.TryGetValue(device, out serve))
                    throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
                links.Add(link);
            }
            new Thread(() =>
            {
                try { serve(link.DeviceInput, link.DeviceOutput); }
                catch (IOException) { }
                finally
                {
                    link.Close();
                    lock (sync) links.Remove(link);
                }
            }) { IsBackground = true, Name = "RFCOMM " + device.Address }.Start();
            return link;
        }

        internal static void CloseAllLinks()
        {
            RfcommLink[] all;
            lock (sync) all = links.ToArray();
            foreach (var l in all)
                l.Close();
        }
    }
}
