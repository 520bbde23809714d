/*
 * Layout kinds cast to int by ArrangeLayout; every value is explicit, and AllTypes is 15.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum LayoutType
    {
        NoType = 0,
        Barycentric = 1,
        Orthogonal = 2,
        HierarchicalTopToBottom = 4,
        HierarchicalLeftToRight = 8,
        HierarchicalBottomToTop = 22,
        HierarchicalRightToLeft = 50,
        AllTypes = 15
    }
}
