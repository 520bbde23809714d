/*
 * Numbers the flowchart line styles; LineStyles holds the same codes as integers.
 */
namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    ///     Flussdiagrammlinienstil
    /// </summary>
    public enum LineStyle
    {
        Straight = 0,
        Orthogonal = 1
    }
}
