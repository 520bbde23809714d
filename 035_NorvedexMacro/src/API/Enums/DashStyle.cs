/*
 * Line dash patterns numbered 0 to 5, ending with a custom one.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum DashStyle
    {
        DashStyleSolid,
        DashStyleDash,
        DashStyleDot,
        DashStyleDashDot,
        DashStyleDashDotDot,
        DashStyleCustom
    }
}
