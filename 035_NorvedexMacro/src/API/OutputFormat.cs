namespace Norvedex.Macro.API
{
    /// <summary>
    ///     Output Formats
    /// </summary>
    public enum OutputFormat
    {
        /// <summary>
        /// Numbers are the native output-format codes, so reordering breaks calls.
        /// </summary>
        Field = 0,
        Html = 1,
        Rtf = 2,
        Ansi = 3
    }
}
