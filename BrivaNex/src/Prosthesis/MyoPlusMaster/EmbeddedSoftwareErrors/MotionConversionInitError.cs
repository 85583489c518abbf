/*
 * Embedded software error type with bit flag index 6.
 */
namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    public class MotionConversionInitError : EmbeddedSoftwareError
    {
        public override int BitFlagIndex { get; set; } = 6;
    }
}
