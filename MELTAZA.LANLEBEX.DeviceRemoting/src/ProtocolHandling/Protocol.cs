namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// A protocol on a channel: its frames carry Id; they are passed on only while Enabled.
    /// </summary>
    public class Protocol
    {
        public Protocol(string name, byte id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public byte Id { get; }

        public bool Enabled { get; set; }

        public virtual ProtocolEvent CreateEvent(byte[] payload)
        {
            return new ProtocolEvent(Name, payload);
        }
    }
}
