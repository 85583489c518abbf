using System;
using System.Text;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting
{
    /// <summary>
    /// The protocol of normal operation. A command frame's payload is
    ///   n | command type (n ASCII bytes) | parameter bytes
    /// and a device's answer frame holds its response bytes as they are.
    /// </summary>
    public class ViennaProtocol : Protocol
    {
        public ViennaProtocol()
            : base(ViennaDevice.VIENNA_PROTOCOL, ViennaDevice.VIENNA_PROTOCOL_ID)
        {
        }

        public override ProtocolEvent CreateEvent(byte[] payload)
        {
            return new ViennaProtocolEvent(Name, payload);
        }

        public static byte[] EncodeCommand(string commandType, byte[] parameter)
        {
            var type = Encoding.ASCII.GetBytes(commandType);
            var payload = new byte[1 + type.Length + (parameter?.Length ?? 0)];
            payload[0] = (byte)type.Length;
            type.CopyTo(payload, 1);
            parameter?.CopyTo(payload, 1 + type.Length);
            return payload;
        }

        /// <summary>
        /// Splits a command payload into its command type and parameter (empty when none).
        /// </summary>
        public static string DecodeCommand(byte[] payload, out byte[] parameter)
        {
            var typeLength = payload[0];
            parameter = new byte[payload.Length - 1 - typeLength];
            Array.Copy(payload, 1 + typeLength, parameter, 0, parameter.Length);
            return Encoding.ASCII.GetString(payload, 1, typeLength);
        }
    }

    public class ViennaProtocolEvent : ProtocolEvent
    {
        public ViennaProtocolEvent(string protocolName, byte[] payload)
            : base(protocolName, payload)
        {
        }
    }
}
