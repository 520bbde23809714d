/*
 * Page orientations that NorvedexDrawing.Orientation casts by value: Portrait 0, Landscape 1.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum NorvedexDrawingPageOrientation
    {
        Portrait = 0,
        Landscape
    }
}
