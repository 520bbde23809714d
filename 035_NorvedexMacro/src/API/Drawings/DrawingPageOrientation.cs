namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    /// Orientation of a drawing, either landscape or portrait.
    /// </summary>
    public static class DrawingPageOrientation
    {
        /// <summary>
        /// Portrait.
        /// </summary>
        public static int NorvedexDpoPortrait = 0;
        /// <summary>
        /// Landscape.
        /// </summary>
        public static int NorvedexDpoLandscape = 1;

        /// <summary>
        /// Portrait.
        /// <seealso cref="NorvedexDpoPortrait"/>
        /// </summary>
        public static int Portrait = 0;
        /// <summary>
        /// Landscape.
        /// <seealso cref="NorvedexDpoLandscape"/>
        /// </summary>
        public static int Landscape = 1;
    }
}
