/*
 * Wraps a native list of line points addressed by position. The abscissa goes through the native
 * default indexer, the ordinate through get_Ordinate and set_Ordinate, and points are inserted or
 * removed by position.
 */
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
  public class NorvedexDrawingLinePoints : NorvedexWrapperObject
  {
    private WeldaRen.NorvedexDrawingLinePoints NativeNorvedexDrawingLinePoints
    {
      get { return (dynamic) NativeObject; }
    }
    
    public int Count
    {
      get { return NativeNorvedexDrawingLinePoints.Count; }
    }

    /// <summary>
    /// The native indexer yields only the abscissa, so the ordinate at the same pos must be read
    /// separately with GetOrdinate.
    /// </summary>
    public int GetAbscissa(int pos)
    {
      return NativeNorvedexDrawingLinePoints[pos];
    }

    public void SetAbscissa(int pos, int value)
    {
      NativeNorvedexDrawingLinePoints[pos] = value;
    }

    public int GetOrdinate(int pos)
    {
      return NativeNorvedexDrawingLinePoints.get_Ordinate(pos);
    }

    public void SetOrdinate(int pos, int value)
    {
      NativeNorvedexDrawingLinePoints.set_Ordinate(pos, value);
    }

    public void InsertPointBefore(int pos, int abscissa, int ordinate)
    {
      NativeNorvedexDrawingLinePoints.InsertPointBefore(pos, abscissa, ordinate);
    }

    public void RemovePoint(int pos)
    {
      NativeNorvedexDrawingLinePoints.RemovePoint(pos);
    }
  }
}
