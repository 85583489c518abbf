/*
 * Embedded software error type with bit flag index 5.
 */
namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    public class HostCommunicationTaskError : EmbeddedSoftwareError
    {
        public override int BitFlagIndex { get; set; } = 5;
    }
}
