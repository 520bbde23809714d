/*
 * Wraps a native drawing point and reads its abscissa and ordinate as integers; neither coordinate
 * can be set.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class DrawingPoint : NorvedexCOMObject
    {
        public DrawingPoint(object obj) : base(obj)
        {
        }

        public int Abscissa
        {
            get { return (int)nativeObject.Abscissa; }
        }

        public int Ordinate
        {
            get { return (int)nativeObject.Ordinate; }
        }
    }
}
