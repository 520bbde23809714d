/*
 * Lists six value format codes, each a distinct integer numbered upward from zero.
 */
using System.Text;

namespace Norvedex.Macro.API.Enums
{
    /// <summary>
    /// ValueFormat enum
    /// </summary>
    public enum ValueFormat
    {
        Ascii = 0,
        External = 1,
        Display = 2,
        Internal = 3,
        Physical = 4,
        PhysicalAscii = 5,
    }
}
