/*
 * Exposes the native drawing-object list as a typed collection. Item wraps each native entry as a
 * NorvedexDrawingObject and returns its DrawingItem. Both the generic and the non-generic
 * enumerator are built as a CollectionEnumerator over this collection.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingObjects : NorvedexWrapperObject, INorvedexCollection<NorvedexDrawingItem>
    {
        public NorvedexDrawingItem Item(int index)
        {
            var NativeDrawingItem = NativeObject.Item(index);
            return CastIfAny<NorvedexDrawingObject>(NativeDrawingItem).DrawingItem;
        }

        /// <summary>
        /// The native count is narrowed to int with an explicit cast.
        /// </summary>
        public int Count => (int)NativeObject.Count;
        public IEnumerator GetEnumerator()
        {
            return new CollectionEnumerator<NorvedexDrawingItem>(this);
        }

        IEnumerator<NorvedexDrawingItem> IEnumerable<NorvedexDrawingItem>.GetEnumerator()
        {
            return new CollectionEnumerator<NorvedexDrawingItem>(this);
        }
    }
}
