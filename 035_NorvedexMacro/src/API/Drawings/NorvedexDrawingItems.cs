/*
 * Exposes a native drawing-item collection as NorvedexDrawingItem wrappers by index, by count and
 * by enumeration; each GetEnumerator call wraps a fresh native enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
  public class NorvedexDrawingItems : NorvedexWrapperObject, INorvedexCollection<NorvedexDrawingItem>
  {
    private WeldaRen.NorvedexDrawingItemCollection NativeNorvedexDrawingItemCollection
    {
      get { return (dynamic) NativeObject; }
    }

    public NorvedexDrawingItem Item(int index)
    {
      return CastIfAny<NorvedexDrawingItem>(NativeNorvedexDrawingItemCollection[index]);
    }

    public int Count
    {
      get { return NativeNorvedexDrawingItemCollection.Count; }
    }

    public IEnumerator GetEnumerator()
    {
      // The non-generic enumerator wraps the same native enumerator as the generic one, so both
      // yield NorvedexDrawingItem.
      return new NativeCollectionEnumerator<NorvedexDrawingItem>(
        NativeNorvedexDrawingItemCollection.GetEnumerator()
      );
    }

    /// <summary>
    /// LINQ and IEnumerable&lt;NorvedexDrawingItem&gt; callers use this method. A foreach over a
    /// NorvedexDrawingItems variable binds to the public non-generic method, so var yields object.
    /// </summary>
    IEnumerator<NorvedexDrawingItem> IEnumerable<NorvedexDrawingItem>.GetEnumerator()
    {
      return new NativeCollectionEnumerator<NorvedexDrawingItem>(
        NativeNorvedexDrawingItemCollection.GetEnumerator()
      );
    }
  }
}
