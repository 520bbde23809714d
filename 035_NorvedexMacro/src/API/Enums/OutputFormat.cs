/*
 * Enumerates four output formats as integer codes numbered from zero.
 */
using System;

namespace Norvedex.Macro.API.Enums
{
    /// <summary>
    /// OutputFormat Enum
    /// </summary>
    public enum OutputFormat
    {
        Field = 0,
        Html = 1,
        Rtf = 2,
        Ansi = 3
    }
}
