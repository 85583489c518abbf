/*
 * Embedded software error type with bit flag index 1.
 */
namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    public class PatternRecognitionTaskError : EmbeddedSoftwareError
    {
        public override int BitFlagIndex { get; set; } = 1;
    }
}
