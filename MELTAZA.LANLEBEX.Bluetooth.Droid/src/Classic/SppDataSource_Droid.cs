/*
 * Wraps one Android Bluetooth device as a Serial Port Profile data source that streams bytes in
 * both directions. StartAsync starts a long-running task that waits on a semaphore shared by all
 * instances, opens an RFCOMM socket, and then loops reading up to 1024 bytes at a time, raising
 * BytesReceived for each read. SendBytes writes straight to the socket's output stream. Every
 * status change goes through SetState, which completes the pending connect or stop task before
 * raising StatusChanged. When a read fails, ConnectionLost unregisters the pairing receiver, ends
 * the loop, releases the semaphore if this instance still holds it, and sets Disconnected.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Preferences;
using Java.Util;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.Bluetooth.Exceptions;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.DeviceRemoting;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.Classic
{
    public class SppDataSource_Droid : IBluetoothSppDataSource
    {
        public enum ConnectionMethod
        {
            Unknown = 0,
            Reflection = 1,
            Official = 2
        }
        private const string CONNECTION_METHOD_KEY = "connection_method";
        /// <summary>
        /// Standard Serial Port Profile service UUID, parsed once into sppUuid and used for both
        /// secure and insecure sockets.
        /// </summary>
        private const string SPP_UUID_KEY = @"00001101-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Static, so only one instance at a time can be between the start of ConnectToDeviceTask
        /// and either a successful connect or ConnectionLost.
        /// </summary>
        private static readonly SemaphoreSlim connectionSemaphore = new SemaphoreSlim(1, 1);
        private static readonly UUID sppUuid = UUID.FromString(SPP_UUID_KEY);
        private static readonly string TAG = "BluetoothService";
        private readonly BluetoothAdapter adapter;
        private readonly BluetoothBroadcastReceiver pairingReceiver;
        private readonly ISharedPreferences sharedPreferences;
        private readonly ITrace trace;
        /// <summary>
        /// Created by StartAsync and completed either through SetState and CompleteAsyncConnect or
        /// directly by ConnectToDeviceTask on failure.
        /// </summary>
        private TaskCompletionSource<bool> connectResultToken;
        private CancellationTokenSource connectionCancellationToken;
        private BluetoothDevice device;
        private TaskCompletionSource<bool> disconnectResultToken;
        private Stream outStream;
        /// <summary>
        /// Cleared at the start of each ConnectDeviceSocket and set by the bond-state handler when
        /// the bond state drops to None.
        /// </summary>
        private bool pinCodeEntryDialogCanceled;
        /// <summary>
        /// True only while this instance holds connectionSemaphore, so the semaphore is released at
        /// most once per connect.
        /// </summary>
        private bool holdsConnectionSemaphore;
        private BluetoothSocket socket;

        public SppDataSource_Droid(BluetoothDevice dev)
        {
            device = dev;
            Name = dev.Name;
            adapter = BluetoothAdapter.DefaultAdapter;
            Status = DataSourceStatus.Disconnected;
            trace = DIProvider.Container.Resolve<ITrace>();
            // This is only the starting value: DualCapable can later turn it true but never back
            // to false.
            dualCapable = dev.Type == BluetoothDeviceType.Dual;

            sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);

            pairingReceiver = new BluetoothBroadcastReceiver();
            // Subscribed once per instance, but the receiver is registered on each Connect and
            // unregistered in ConnectionLost.
            pairingReceiver.DeviceBondingStateChanged += PairingReceiverOnDeviceBondingStateChanged;
        }

        public event EventHandler<DeviceBondStateChangedEventArgs> BluetoothBondingStateChanged;
        public event BytesReceivedEventHandler BytesReceived;
        public event BytesSentEventHandler BytesSent;
        public event StatusChangedEventHandler StatusChanged;

        public DataSourceStatus Status { get; private set; }
        public string Address
        {
            get
            {
                return device.Address;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public BluetoothBondState BluetoothBondState { get { return device.BondState.ToBluetoothBondState(); } }

        public string Name { get; set; }

        public bool UseInsecureRfcommSocket { get; set; }

        public object Parameter { get; set; }

        /// <summary>
        /// Writes the first uiSize bytes, and uiSize is cast to int, so it must not exceed
        /// bytes.Length. Exceptions are logged and swallowed, so BytesSent fires only after a write
        /// that succeeded and callers get no error.
        /// </summary>
        public void SendBytes(byte[] bytes, uint uiSize)
        {
            try
            {
                if (LogCommunication)
                    trace?.LogLine("Send: " + string.Join(" ", bytes.Select(x => x.ToString("X2"))), TAG);

                outStream.Write(bytes, 0, (int)uiSize);
                BytesSent?.Invoke(this, bytes, uiSize);
            }
            catch (Exception e)
            {
                trace?.LogError("Exception during write", TAG);
                trace?.LogException(e, TAG);
            }
        }

        /// <summary>
        /// The returned task is the connect token, not Connect's task. It completes with true on
        /// Connected and faults with BluetoothConnectionFailedException or
        /// BluetoothPinEntryCancleledException on failure.
        /// </summary>
        public Task StartAsync()
        {
            connectResultToken = new TaskCompletionSource<bool>();
            Connect(device);
            return connectResultToken.Task;
        }

        /// <summary>
        /// Closing the socket makes the blocked Read in the read loop throw. The returned task
        /// completes when ConnectionLost sets Disconnected.
        /// </summary>
        public Task StopAsync()
        {
            if (Status == DataSourceStatus.Disconnected)
            {
                return Task.CompletedTask;
            }

            disconnectResultToken = new TaskCompletionSource<bool>();
            socket?.Close();
            return disconnectResultToken.Task;
        }

        public BluetoothDataType ConnectionType => BluetoothDataType.Spp;

        private bool dualCapable;
        public bool DualCapable
        {
            get
            {
                // Latches to true as soon as the device reports Dual.
                if (!dualCapable && device.Type == BluetoothDeviceType.Dual)
                {
                    dualCapable = true;
                }
                return dualCapable;
            }
        }

        public bool LogCommunication { get; set; }

        public override string ToString()
        {
            return Name + "(" + Address + ")";
        }

        /// <summary>
        /// Maps the current Status onto the connect token: Connected gives true; ConnectFailed and
        /// ConnectPending leave it pending; Disconnected or any other status faults it. The TrySet
        /// calls make repeated calls harmless once the token is completed.
        /// </summary>
        private void CompleteAsyncConnect()
        {
            if (connectResultToken != null && !connectResultToken.Task.IsCompleted)
            {
                if (Status == DataSourceStatus.Connected)
                {
                    connectResultToken.TrySetResult(true);
                }
                else if (Status == DataSourceStatus.Disconnected)
                {
                    connectResultToken.TrySetException(new BluetoothConnectionFailedException());
                }
                else if (Status == DataSourceStatus.ConnectFailed || Status == DataSourceStatus.ConnectPending)
                {
                    // Do nothing, if status change occurs in the mean time
                }
                else
                {
                    connectResultToken.TrySetException(new BluetoothConnectionFailedException());
                }
            }
        }

        /// <summary>
        /// Other transitions leave the stop task pending until Disconnected is reached.
        /// </summary>
        private void CompleteAsyncDisconnect()
        {
            if (disconnectResultToken != null && !disconnectResultToken.Task.IsCompleted && Status == DataSourceStatus.Disconnected)
            {
                disconnectResultToken.TrySetResult(true);
            }
        }

        /// <summary>
        /// Runs ConnectToDeviceTask on a long-running scheduler task because socket.Connect and
        /// Read block. StartNew returns the outer task of the async lambda, so the await ends once
        /// ConnectToDeviceTask hands back its task, not when the read loop ends.
        /// </summary>
        private async Task Connect(BluetoothDevice targetDevice)
        {
            try
            {
                pairingReceiver.RegisterReceiver();
                trace?.LogInfo("Connecting to: " + targetDevice?.ToString(), TAG);

                SetState(DataSourceStatus.ConnectPending);
                device = targetDevice;

                connectionCancellationToken = new CancellationTokenSource();
                await Task.Factory.StartNew(() => ConnectToDeviceTask(), connectionCancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                trace?.LogException(e, null);
                SetState(DataSourceStatus.ConnectFailed);
                throw;
            }
        }

        private async Task ConnectToDeviceTask()
        {
            // Blocks here while another instance is connecting.
            await connectionSemaphore.WaitAsync(); //Only one connection at a time
            holdsConnectionSemaphore = true;

            if (device == null)
            {
                trace?.LogWarning("No device specified", TAG);
                // Releases the semaphore taken above and sets Disconnected, which faults the
                // connect token.
                ConnectionLost();
                throw new NullReferenceException();
            }

            var connectSuccessful = ConnectDeviceSocket();

            // Set before the generic failure below so that the more specific exception wins,
            // because TrySetException on an already faulted token does nothing.
            if (pinCodeEntryDialogCanceled && !UseInsecureRfcommSocket)
            {
                connectResultToken.TrySetException(new BluetoothPinEntryCancleledException());
            }

            if (!connectSuccessful)
            {
                connectResultToken.TrySetException(new BluetoothConnectionFailedException());
                trace?.LogInfo("Couldn't establish a Bluetooth SPP connection", TAG);
                ConnectionLost();
                return;
            }

            // The same buffer is reused for every read, so BytesReceived handlers must copy the
            // first bytesRead bytes before returning.
            var incomingDataBuffer = new byte[1024];
            Stream inStream = socket.InputStream;
            outStream = socket.OutputStream;
            SetState(DataSourceStatus.Connected);
            // Released once connected so that another instance can connect while this one keeps
            // reading. Clearing the flag stops ConnectionLost from releasing it a second time.
            holdsConnectionSemaphore = false;
            connectionSemaphore.Release();

            while (!connectionCancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (inStream == null)
                    {
                        throw new Java.IO.IOException("InputStream null");
                    }
                    // Blocks until data arrives, and bytesRead may be anywhere up to 1024.
                    int bytesRead = inStream.Read(incomingDataBuffer, 0, incomingDataBuffer.Length);
                    if (LogCommunication)
                        trace?.LogLine("Rec: " + string.Join(" ", incomingDataBuffer.Take(bytesRead).Select(x => x.ToString("X2"))), TAG);

                    BytesReceived?.Invoke(this, incomingDataBuffer, (uint)bytesRead);
                }
                catch (Java.IO.IOException)
                {
                    trace?.LogInfo("Socket disconnected", TAG);
                    // Any IOException, including one caused by StopAsync closing the socket, ends
                    // the loop through this path.
                    ConnectionLost();
                    break;
                }
            }
        }

        private void ConnectionLost()
        {
            if (pairingReceiver.IsRegistered)
            {
                pairingReceiver.UnregisterReceiver();
            }

            // Makes the while condition false for a loop that has not already broken out.
            connectionCancellationToken.Cancel();

            // Only a hold of this instance is released: after a successful connect it was already
            // released, and the semaphore may now be held by another instance's connect.
            if (holdsConnectionSemaphore)
            {
                holdsConnectionSemaphore = false;
                connectionSemaphore.Release(); // allow next connection process if any
            }

            // Set last: its handlers may already start the next connection on this data source.
            SetState(DataSourceStatus.Disconnected);
        }

        /// <summary>
        /// Returns false instead of throwing on any failure, including socket creation.
        /// socket.Connect blocks until it connects or fails. Discovery is cancelled right before
        /// connecting on every path, since an active inquiry slows RFCOMM setup.
        /// </summary>
        private bool ConnectDeviceSocket()
        {
            pinCodeEntryDialogCanceled = false;
            try
            {
                if (UseInsecureRfcommSocket)
                {
                    socket = device.CreateInsecureRfcommSocketToServiceRecord(sppUuid);
                }
                else
                {
                    socket = device.CreateRfcommSocketToServiceRecord(sppUuid);
                }

                if (device.BondState != Bond.Bonded)
                {
                    adapter.StartDiscovery();
                }

                adapter.CancelDiscovery();
                socket.Connect();
                return true;
            }
            catch (Exception e)
            {
                trace?.LogError("Exception in Bluetooth connection", TAG);
                trace?.LogException(e, TAG);
                return false;
            }
        }

        /// <summary>
        /// The flag set here is read by ConnectToDeviceTask after ConnectDeviceSocket returns, and
        /// it stays set until the next ConnectDeviceSocket.
        /// </summary>
        private void PairingReceiverOnDeviceBondingStateChanged(object sender, DeviceBondStateChangedEventArgs deviceBondStateChangedEventArgs)
        {
            if (deviceBondStateChangedEventArgs.NewState == BluetoothBondState.None)
            {
                pinCodeEntryDialogCanceled = true;
            }

            BluetoothBondingStateChanged?.Invoke(this, deviceBondStateChangedEventArgs);
        }

        /// <summary>
        /// Status is assigned first so that CompleteAsyncConnect and CompleteAsyncDisconnect see
        /// the new value. StatusChanged is raised last, after any pending connect or stop task has
        /// been completed.
        /// </summary>
        private void SetState(DataSourceStatus newState)
        {
            trace?.LogInfo("Bluetooth State changed " + Status.ToString() + " -> " + newState.ToString(), TAG);
            Status = newState;

            if (connectResultToken != null)
            {
                CompleteAsyncConnect();
            }

            if (disconnectResultToken != null)
            {
                CompleteAsyncDisconnect();
            }

            StatusChanged?.Invoke(this, newState);
        }
    }
}
