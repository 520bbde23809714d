/*
 * Wraps a native line-point list, passing the point count, per-position abscissa and ordinate
 * reads and writes, insertion and removal straight to the native object with no checks or
 * conversion of its own.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class DrawingLinePoints : NorvedexCOMObject
    {
        public DrawingLinePoints(object obj) : base(obj) { }

        public int Count => nativeObject.Count;

        public int GetAbscissa(int pos)
        {
            return nativeObject.abscissa(pos);
        }

        public void SetAbscissa(int pos, int value)
        {
            nativeObject.Abscissa(pos, value);
        }

        public int GetOrdinate(int pos)
        {
            return nativeObject.Ordinate(pos);
        }

        public void SetOrdinate(int pos, int value)
        {
            // The native Ordinate member acts as a setter when given a second value argument and
            // as a getter when given only a position.
            nativeObject.Ordinate(pos, value);
        }

        public void InsertPointBefore(int pos, int abscissa, int ordinate)
        {
            nativeObject.insertPointBefore(pos, abscissa, ordinate);
        }

        public void RemovePoint(int pos)
        {
            nativeObject.removePoint(pos);
        }
    }
}
