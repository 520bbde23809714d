namespace Norvedex.Macro.API
{
    /// <summary>
    ///     Status Bits
    /// </summary>
    public enum StatusBit
    {
        /// <summary>
        /// Values are single bits, so they can be combined and tested with bitwise masks.
        /// </summary>
        Empty = 1048576,
        DefaultValue = 16777216,
        Confidential = 128
    }
}
