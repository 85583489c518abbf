namespace BrivaNex.Commands
{
    /// <summary>
    /// Base class for parsing incoming responses from the embedded software.
    /// </summary>
    public class CommandResponse
    {
        public byte ErrorCode { get; set; } = 0;
        /// <summary>
        /// Any non-zero code counts as an error.
        /// </summary>
        public bool HasError => ErrorCode != 0;

        public byte[] Payload { get; set; } = null;

        public byte ResponseType { get; set; } = 0;
    }
}
