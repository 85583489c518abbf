namespace BrivaNex.Enumerations
{
    /// <summary>
    /// Type byte at the start of every frame received from the device. Ordinary responses carry
    /// the first letter of their command instead.
    /// </summary>
    public enum MyonicCommandType : byte
    {
        /// <summary>
        /// Regular command response ('X'): type, an ignored byte, error code, payload.
        /// </summary>
        Response = 0x58,
        /// <summary>
        /// Dump frame ('d') with the items set by "di", one byte each in that order.
        /// </summary>
        Dump = 0x64,
        /// <summary>
        /// Additional response ('a'), without error byte.
        /// </summary>
        AdditionalResponse = 0x61,
        /// <summary>
        /// Answer to the alive command "v", without error byte.
        /// </summary>
        AliveResponse = 0x76
    }
}
