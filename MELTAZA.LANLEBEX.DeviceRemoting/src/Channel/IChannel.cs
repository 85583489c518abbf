using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    public delegate void ProtocolReceivedEventHandler(IChannel sender, ProtocolEvent ev);

    public interface IChannel
    {
        /// <summary>
        /// Raised for every complete frame of an enabled protocol.
        /// </summary>
        event ProtocolReceivedEventHandler ProtocolReceived;

        /// <summary>
        /// True while a device uses this channel.
        /// </summary>
        bool Accepted { get; set; }

        IVirtualDataSource DataSource { get; }

        /// <summary>
        /// The protocols spoken on this channel, by name.
        /// </summary>
        Dictionary<string, Protocol> Protocols { get; }

        /// <summary>
        /// Sends the payload as one frame of the named protocol.
        /// </summary>
        void Send(string protocolName, byte[] payload);

        Task StopAsync();
    }
}
