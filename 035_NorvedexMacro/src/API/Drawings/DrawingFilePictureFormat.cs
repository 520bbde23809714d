/*
 * Integer codes for picture file formats, given under two sets of names whose values match one to
 * one.
 */
namespace Norvedex.Macro.API.Drawings
{
    public static class DrawingFilePictureFormat
    {
        public static int NorvedexFpFbmp = 0;
        public static int NorvedexFpFpng = 1;
        public static int NorvedexFpFjpg = 2;
        public static int NorvedexFpFsvg = 3;
        public static int NorvedexFpFemf = 4;

        public static int Bpm = 0;
        public static int Png = 1;
        public static int Jpg = 2;
        /// <summary>
        /// Jpg and Jpeg share the code 2.
        /// </summary>
        public static int Jpeg = 2;
        public static int Svg = 3;
        public static int Emf = 4;
    }
}
