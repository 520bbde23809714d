/*
 * Presents the native point list as a typed collection of NorvedexDrawingPoint. Item wraps each
 * native entry through CastIfAny. Both the generic and the non-generic enumerator are built as a
 * CollectionEnumerator over this collection.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingPoints : NorvedexWrapperObject, INorvedexCollection<NorvedexDrawingPoint>
    {
        public NorvedexDrawingPoint Item(int index)
        {
            var NativePoint = NativeObject.Item(index);
            return CastIfAny<NorvedexDrawingPoint>(NativePoint);
        }

        /// <summary>
        /// The native count is narrowed to int with an explicit cast.
        /// </summary>
        public int Count => (int)NativeObject.Count;
        public IEnumerator GetEnumerator()
        {
            return new CollectionEnumerator<NorvedexDrawingPoint>(this);
        }

        IEnumerator<NorvedexDrawingPoint> IEnumerable<NorvedexDrawingPoint>.GetEnumerator()
        {
            return new CollectionEnumerator<NorvedexDrawingPoint>(this);
        }
    }
}
