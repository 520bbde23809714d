/*
 * Gives each border side its own bit so that sides combine by bitwise OR.
 */
using System;

namespace Norvedex.Macro.API.Enums
{
    /// <summary>
    /// ShadowStyle Enum
    /// </summary>
    public enum ShadowStyle
    {
        BorderNone = 0x0,
        BorderLeft = 0x1,
        BorderTop = 0x2,
        BorderRight = 0x4,
        BorderBottom = 0x8,
        BorderTopBottom = 0x2 | 0x8,
        BorderLeftRight = 0x1 | 0x4,
        /// <summary>
        /// Evaluates to 0xF, with all four side bits set.
        /// </summary>
        BorderAll = 0x1 | 0x4 | 0x2 | 0x8,
    }
}
