using System;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting
{
    public enum CheckAliveMethod
    {
        /// <summary>
        /// The device times out only while alive commands are pending: sent, with no frame
        /// received since, for longer than AliveTimeoutInterval. Other commands may take as long
        /// as they need.
        /// </summary>
        OnlyWithPendingAliveCommands
    }

    /// <summary>
    /// Device proxy on an accepted channel. Two protocols run on the channel: BASICPROTOCOL for
    /// the pairing exchange of the Authenticator and VIENNAPROTOCOL for commands and responses;
    /// with SupportsSimpleAuthentication only the basic one is enabled when the channel is
    /// accepted, until the driver switches. While connected, OnSendAliveCommand is called every
    /// SendAliveInterval; with AutoDeviceTimeoutDetection a device that leaves alive commands
    /// unanswered for AliveTimeoutInterval is marked Disconnected.
    /// </summary>
    public class ViennaDevice : VirtualDevice.VirtualDevice
    {
        public const string BASIC_PROTOCOL = "BASICPROTOCOL";
        public const string VIENNA_PROTOCOL = "VIENNAPROTOCOL";
        public const byte BASIC_PROTOCOL_ID = 0x42;
        public const byte VIENNA_PROTOCOL_ID = 0x56;

        private readonly object aliveLock = new object();
        // True in OnSendAliveCommand and in what it goes on with after an await.
        private readonly AsyncLocal<bool> sendingAlive = new AsyncLocal<bool>();
        private Timer aliveTimer;
        private DateTime? pendingSince;

        public bool SupportsSimpleAuthentication { get; set; }

        public SimpleAuthenticator Authenticator { get; set; }

        public TimeSpan SendAliveInterval { get; set; } = TimeSpan.FromSeconds(1);

        public TimeSpan AliveTimeoutInterval { get; set; } = TimeSpan.FromSeconds(4);

        public CheckAliveMethod CheckAliveMethod { get; set; }

        public bool AutoDeviceTimeoutDetection { get; set; }

        public bool Connected => DeviceConnectionState == DeviceConnectionState.Connected;

        public IChannel Channel { get; private set; }

        /// <summary>
        /// Takes the channel for this device (releasing any earlier one). The device is connected
        /// while the channel's data source is.
        /// </summary>
        public void AcceptChannel(IChannel channel)
        {
            ReleaseChannel();

            if (!channel.Protocols.ContainsKey(BASIC_PROTOCOL))
            {
                channel.Protocols.Add(BASIC_PROTOCOL, new Protocol(BASIC_PROTOCOL, BASIC_PROTOCOL_ID));
            }

            if (!channel.Protocols.ContainsKey(VIENNA_PROTOCOL))
            {
                channel.Protocols.Add(VIENNA_PROTOCOL, new ViennaProtocol());
            }

            channel.Protocols[BASIC_PROTOCOL].Enabled = SupportsSimpleAuthentication;
            channel.Protocols[VIENNA_PROTOCOL].Enabled = !SupportsSimpleAuthentication;

            Channel = channel;
            channel.Accepted = true;
            channel.ProtocolReceived += Channel_ProtocolReceived;
            channel.DataSource.StatusChanged += DataSource_StatusChanged;
            DataSource_StatusChanged(channel.DataSource, channel.DataSource.Status);
        }

        /// <summary>
        /// Gives the channel up; the device is Disconnected. The data source is left as it is.
        /// </summary>
        public void ReleaseChannel()
        {
            var channel = Channel;
            if (channel == null)
            {
                return;
            }

            channel.ProtocolReceived -= Channel_ProtocolReceived;
            channel.DataSource.StatusChanged -= DataSource_StatusChanged;
            channel.Accepted = false;
            Channel = null;
            SetDisconnected();
        }

        /// <summary>
        /// Sends the command as one VIENNAPROTOCOL frame (see ViennaProtocol); parameter may be null.
        /// </summary>
        public void SendCommand(string commandType, byte[] parameter)
        {
            lock (aliveLock)
            {
                if (sendingAlive.Value && pendingSince == null)
                {
                    pendingSince = DateTime.UtcNow;
                }
            }

            Channel.Send(VIENNA_PROTOCOL, ViennaProtocol.EncodeCommand(commandType, parameter));
        }

        /// <summary>
        /// Called every SendAliveInterval while connected; a driver sends its alive command here.
        /// </summary>
        protected virtual void OnSendAliveCommand(IChannel channel)
        {
        }

        /// <summary>
        /// Called for every received frame; frames of the basic protocol go to the Authenticator.
        /// Returns whether the event was handled.
        /// </summary>
        protected virtual bool OnProtocolReceived(ProtocolEvent ev)
        {
            if (SupportsSimpleAuthentication && Authenticator != null && ev.ProtocolName == BASIC_PROTOCOL)
            {
                return Authenticator.OnProtocolReceived(ev);
            }

            return false;
        }

        private void Channel_ProtocolReceived(IChannel sender, ProtocolEvent ev)
        {
            // Any frame from the device answers what was pending.
            lock (aliveLock)
            {
                pendingSince = null;
            }

            OnProtocolReceived(ev);
        }

        private void DataSource_StatusChanged(IVirtualDataSource sender, DataSourceStatus status)
        {
            if (status != DataSourceStatus.Connected)
            {
                SetDisconnected();
                return;
            }

            lock (aliveLock)
            {
                pendingSince = null;
                aliveTimer?.Dispose();
                aliveTimer = new Timer(AliveTimer_Tick, null, SendAliveInterval, SendAliveInterval);
            }

            SetDeviceConnectionState(DeviceConnectionState.Connected);
        }

        private void AliveTimer_Tick(object state)
        {
            var channel = Channel;
            if (channel == null || !Connected)
            {
                return;
            }

            bool timedOut;
            lock (aliveLock)
            {
                timedOut = AutoDeviceTimeoutDetection && pendingSince != null
                    && DateTime.UtcNow - pendingSince.Value > AliveTimeoutInterval;
            }

            if (timedOut)
            {
                SetDisconnected();
                return;
            }

            sendingAlive.Value = true;
            OnSendAliveCommand(channel);
        }

        private void SetDisconnected()
        {
            lock (aliveLock)
            {
                aliveTimer?.Dispose();
                aliveTimer = null;
                pendingSince = null;
            }

            SetDeviceConnectionState(DeviceConnectionState.Disconnected);
        }
    }
}
