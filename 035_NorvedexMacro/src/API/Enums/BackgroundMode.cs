/*
 * Background drawing modes, numbered from 1, so Opaque is 2.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum BackgroundMode
    {
        Transparent = 1,
        Opaque
    }
}
