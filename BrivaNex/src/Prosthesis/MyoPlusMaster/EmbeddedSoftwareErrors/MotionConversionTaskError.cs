/*
 * Embedded software error type with bit flag index 7.
 */
namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    public class MotionConversionTaskError : EmbeddedSoftwareError
    {
        public override int BitFlagIndex { get; set; } = 7;
    }
}
