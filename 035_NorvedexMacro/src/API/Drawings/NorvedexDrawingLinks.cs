/*
 * Presents the native link list as a collection of drawing items: Item wraps each native entry as
 * a link and returns its DrawingItem, and both enumerators walk the collection through Item and
 * Count.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingLinks : NorvedexWrapperObject, INorvedexCollection<NorvedexDrawingItem>
    {
        public NorvedexDrawingItem Item(int index) => CastIfAny<NorvedexDrawingLink>(NativeObject.Item(index)).DrawingItem;

        public int Count => (int) NativeObject.Count;

        public IEnumerator GetEnumerator() => new CollectionEnumerator<NorvedexDrawingItem>(this);

        IEnumerator<NorvedexDrawingItem> IEnumerable<NorvedexDrawingItem>.GetEnumerator() => new CollectionEnumerator<NorvedexDrawingItem>(this);
    }
}
