/*
 * Gives the LineStyle codes as static int fields, usable without a cast.
 */
namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    ///     Flussdiagrammlinienstil
    /// </summary>
    public static class LineStyles
    {
        public static int Straight = 0;
        public static int Orthogonal = 1;
    }
}
