/*
 * Brush fill kinds, numbered implicitly from 0 in declared order.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum BrushType
    {
        BrushTypeSolidColor,
        BrushTypeHatchFill,
        BrushTypeTextureFill,
        BrushTypePathGradient,
        BrushTypeLinearGradient
    }
}
