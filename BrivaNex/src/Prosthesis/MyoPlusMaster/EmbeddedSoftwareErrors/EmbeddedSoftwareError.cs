namespace BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors
{
    /// <summary>
    /// One error reported by the embedded software; BitFlagIndex is its bit in the error mask.
    /// </summary>
    public abstract class EmbeddedSoftwareError
    {
        public abstract int BitFlagIndex { get; set; }

        public override string ToString() => GetType().Name;
    }
}
