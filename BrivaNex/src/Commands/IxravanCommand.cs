using System.Text;

namespace BrivaNex.Commands
{
    /// <summary>
    /// A IxravanCommand for the prosthetic hand (driver) with all response information.
    /// </summary>
    public class IxravanCommand
    {
        public virtual string CommandType { get; set; } = null;
        public byte[] Parameter { get; set; } = null;
        public CommandResponse Response { get; set; } = null;

        /// <summary>
        /// Only the first ASCII character of the command type is compared. A null CommandType
        /// throws, and an empty one throws IndexOutOfRangeException.
        /// </summary>
        public bool ResponseMatches(CommandResponse response)
        {
            return Encoding.ASCII.GetBytes(this.CommandType)[0] == response.ResponseType;
        }
    }
}
