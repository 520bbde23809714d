/*
 * Numbers the flowchart layouts with fixed, non-consecutive codes, the same values that
 * LayoutTypes holds as plain integers.
 */
namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    ///     Flussdiagrammlayout
    /// </summary>
    public enum LayoutType
    {
        Barycentric = 1,
        Orthogonal = 2,
        HierarchicalTopToBottom = 4,
        HierarchicalLeftToRight = 8,
        HierarchicalBottomToTop = 22,
        HierarchicalRightToLeft = 50
    }
}
