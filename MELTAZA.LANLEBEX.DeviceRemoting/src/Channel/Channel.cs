using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    /// <summary>
    /// Frames on a data source: bytes sent are framed with FrameCodec, bytes received are gathered
    /// into frames and handed on as protocol events of the frame's protocol, if it is enabled.
    /// </summary>
    public class Channel : IChannel
    {
        private readonly FrameCodec codec = new FrameCodec();

        public Channel(IVirtualDataSource dataSource)
        {
            DataSource = dataSource;
            DataSource.BytesReceived += DataSource_BytesReceived;
        }

        public event ProtocolReceivedEventHandler ProtocolReceived;

        public bool Accepted { get; set; }

        public IVirtualDataSource DataSource { get; }

        public Dictionary<string, Protocol> Protocols { get; } = new Dictionary<string, Protocol>();

        public void Send(string protocolName, byte[] payload)
        {
            var frame = FrameCodec.Encode(Protocols[protocolName].Id, payload);
            DataSource.SendBytes(frame, (uint)frame.Length);
        }

        public Task StopAsync()
        {
            return DataSource.StopAsync();
        }

        public override string ToString()
        {
            return DataSource.Name;
        }

        private void DataSource_BytesReceived(IVirtualDataSource sender, byte[] bytes, uint uiSize)
        {
            foreach (var frame in codec.Decode(bytes, (int)uiSize))
            {
                // Frames of an unknown or disabled protocol are dropped.
                var protocol = Protocols.Values.FirstOrDefault(x => x.Id == frame.ProtocolId);
                if (protocol != null && protocol.Enabled)
                {
                    ProtocolReceived?.Invoke(this, protocol.CreateEvent(frame.Payload));
                }
            }
        }
    }
}
