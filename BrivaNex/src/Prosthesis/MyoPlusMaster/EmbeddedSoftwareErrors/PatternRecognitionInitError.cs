/*
 * Embedded software error type with no initializer, so its bit flag index is 0.
 */
namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    public class PatternRecognitionInitError : EmbeddedSoftwareError
    {
        public override int BitFlagIndex { get; set; }
    }
}
