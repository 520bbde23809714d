/*
 * Gives the LayoutType codes as static int fields, so they can be used where an int is expected
 * without a cast.
 */
namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    ///     Flussdiagrammlayout
    /// </summary>
    public static class LayoutTypes
    {
        public static int Barycentric = 1;
        public static int Orthogonal = 2;
        public static int HierarchicalTopToBottom = 4;
        public static int HierarchicalLeftToRight = 8;
        public static int HierarchicalBottomToTop = 22;
        public static int HierarchicalRightToLeft = 50;
    }
}
