/*
 * Embedded software error type with bit flag index 2.
 */
namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    public class RealTimeTaskError : EmbeddedSoftwareError
    {
        public override int BitFlagIndex { get; set; } = 2;
    }
}
