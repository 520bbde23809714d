/*
 * Line style codes with explicit values from 0 to 9, LineStyleUndefined last at 9.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum LineStyle
    {
        LineStyleDefault = 0,
        PolygonalChain = 1,
        StepLineH = 2,
        StepLineV = 3,
        Closed = 4,
        AngleH = 5,
        AngleV = 6,
        Orthogonal = 7,
        Perspective = 8,
        LineStyleUndefined = 9,
    }
}
