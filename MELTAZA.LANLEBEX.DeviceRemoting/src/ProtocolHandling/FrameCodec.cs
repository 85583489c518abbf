using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// The byte framing of every protocol on a channel, both ways:
    ///
    ///   0xA5 | protocol id | length low | length high | payload (length bytes) | checksum
    ///
    /// The checksum is the XOR of the protocol id, the two length bytes and every payload byte.
    /// A receiver keeps bytes across reads until a frame is complete. Bytes before a start marker
    /// are skipped; a frame with a wrong checksum or a length above MAX_PAYLOAD_LENGTH is dropped
    /// by skipping its start marker and searching again from the next byte.
    /// </summary>
    public class FrameCodec
    {
        public const byte START_MARKER = 0xA5;
        public const int HEADER_LENGTH = 4;
        public const int MAX_PAYLOAD_LENGTH = 4096;

        private readonly List<byte> buffer = new List<byte>();

        public static byte[] Encode(byte protocolId, byte[] payload)
        {
            payload = payload ?? new byte[0];
            var frame = new byte[HEADER_LENGTH + payload.Length + 1];
            frame[0] = START_MARKER;
            frame[1] = protocolId;
            frame[2] = (byte)payload.Length;
            frame[3] = (byte)(payload.Length >> 8);
            payload.CopyTo(frame, HEADER_LENGTH);
            frame[frame.Length - 1] = Checksum(frame, frame.Length - 1);
            return frame;
        }

        /// <summary>
        /// Takes the first count bytes (copied, as the caller may reuse its array) and returns
        /// every frame they complete, in order.
        /// </summary>
        public IList<Frame> Decode(byte[] bytes, int count)
        {
            buffer.AddRange(bytes.Take(count));
            var frames = new List<Frame>();
            while (true)
            {
                var start = buffer.IndexOf(START_MARKER);
                if (start < 0)
                {
                    buffer.Clear();
                    break;
                }

                buffer.RemoveRange(0, start);
                if (buffer.Count < HEADER_LENGTH)
                {
                    break;
                }

                var length = buffer[2] | (buffer[3] << 8);
                if (length > MAX_PAYLOAD_LENGTH)
                {
                    buffer.RemoveAt(0);
                    continue;
                }

                var frameLength = HEADER_LENGTH + length + 1;
                if (buffer.Count < frameLength)
                {
                    break;
                }

                var frame = buffer.GetRange(0, frameLength).ToArray();
                if (Checksum(frame, frameLength - 1) != frame[frameLength - 1])
                {
                    buffer.RemoveAt(0);
                    continue;
                }

                buffer.RemoveRange(0, frameLength);
                frames.Add(new Frame(frame[1], frame.Skip(HEADER_LENGTH).Take(length).ToArray()));
            }

            return frames;
        }

        // XOR of the bytes after the start marker, up to (not including) end.
        private static byte Checksum(byte[] frame, int end)
        {
            byte checksum = 0;
            for (var i = 1; i < end; i++)
            {
                checksum ^= frame[i];
            }

            return checksum;
        }
    }

    public class Frame
    {
        public Frame(byte protocolId, byte[] payload)
        {
            ProtocolId = protocolId;
            Payload = payload;
        }

        public byte ProtocolId { get; }

        public byte[] Payload { get; }
    }
}
