/*
 * Line styles that ArrangeLayout sends as int: Straight 0, Orthogonal 1.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum LayoutLineStyle
    {
        Straight = 0,
        Orthogonal = 1
    }
}
