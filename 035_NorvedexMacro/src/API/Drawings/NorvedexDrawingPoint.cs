/*
 * Read-only wrapper around a native drawing point, exposing the integer abscissa and ordinate read
 * from the native object on each access.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingPoint : NorvedexWrapperObject
    {
        // ReSharper disable once InconsistentNaming
        private WeldaRen.NorvedexDrawingPoint NativeNorvedexDrawingPoint
        {
            get { return (WeldaRen.NorvedexDrawingPoint)NativeObject; }
        }
        public int Abscissa => NativeNorvedexDrawingPoint.Abscissa;
        public int Ordinate => NativeNorvedexDrawingPoint.Ordinate;
    }
}
