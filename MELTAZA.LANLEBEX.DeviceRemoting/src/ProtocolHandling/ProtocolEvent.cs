using System.IO;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// One received frame: Data holds its payload, read from position 0.
    /// </summary>
    public class ProtocolEvent
    {
        public ProtocolEvent(string protocolName, byte[] payload)
        {
            ProtocolName = protocolName;
            Data = new MemoryStream(payload, false);
        }

        public string ProtocolName { get; }

        public MemoryStream Data { get; }
    }
}
