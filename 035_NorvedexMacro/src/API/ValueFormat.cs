namespace Norvedex.Macro.API
{
    /// <summary>
    ///     Formates, in which the values are returned
    /// </summary>
    public enum ValueFormat
    {
        /// <summary>
        /// Values are native format codes; keep the numbers fixed when renaming.
        /// </summary>
        Ascii = 0,
        External = 1,
        Display = 2,
        Internal = 3,
        Physical = 4,
        PhysicalAscii = 5
    }
}
