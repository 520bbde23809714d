/*
 * Linear gradient directions: horizontal 0, vertical 1, then the two diagonals at 2 and 3.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum LinearGradientMode 
    {
        LinearGradientModeHorizontal = 0,
        LinearGradientModeVertical = 1,
        LinearGradientModeForwardDiagonal = 2,
        LinearGradientModeBackwardDiagonal = 3
    }
}
