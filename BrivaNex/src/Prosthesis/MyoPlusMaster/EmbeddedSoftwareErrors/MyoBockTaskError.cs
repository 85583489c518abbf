/*
 * Embedded software error type with bit flag index 3.
 */
namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    public class MyoBockTaskError : EmbeddedSoftwareError
    {
        public override int BitFlagIndex { get; set; } = 3;
    }
}
