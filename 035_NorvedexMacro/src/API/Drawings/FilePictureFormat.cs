/*
 * Lists picture file formats by numeric code; the short aliases such as Png share the codes of the
 * prefixed names.
 */
namespace Norvedex.Macro.API.Drawings
{
    public enum FilePictureFormat
    {
        NorvedexFpFbmp = 0,
        NorvedexFpFpng = 1,
        NorvedexFpFjpg = 2,
        NorvedexFpFsvg = 3,
        NorvedexFpFemf = 4,

        Bmp = NorvedexFpFbmp,
        Png = NorvedexFpFpng,
        Jpg = NorvedexFpFjpg,
        Jpeg = NorvedexFpFjpg,
        Svg = NorvedexFpFsvg,
        Emf = NorvedexFpFemf
    }
}
