/*
 * Picture formats that SaveAsPicture casts by value, from Bmp 0 to Svg 3.
 */
namespace Norvedex.Macro.API.Enums
{
    public enum NorvedexFilePictureFormat
    {
        Bmp = 0,
        Png = 1,
        Jpg = 2,
        Svg = 3
    }
}
