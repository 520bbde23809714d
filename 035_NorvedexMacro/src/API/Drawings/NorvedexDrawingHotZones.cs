/*
 * Presents the native hot-zone list to macro code as a collection of NorvedexDrawingHotZone
 * wrappers that can be indexed, counted and enumerated.
 */
using Norvedex.Macro.API.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingHotZones : NorvedexWrapperObject, INorvedexCollection<NorvedexDrawingHotZone>
    {
        public NorvedexDrawingHotZone Item(int index)
        {
            return CastIfAny<NorvedexDrawingHotZone>(NativeObject.Item<NorvedexDrawingHotZone>(index));
        }

        public int Count => (int)NativeObject.Count;
        
        /// <summary>
        /// Both the non-generic and the generic GetEnumerator return a new CollectionEnumerator
        /// over this collection, so each foreach starts again from the beginning.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new CollectionEnumerator<NorvedexDrawingHotZone>(this);
        }

        IEnumerator<NorvedexDrawingHotZone> IEnumerable<NorvedexDrawingHotZone>.GetEnumerator()
        {
            return new CollectionEnumerator<NorvedexDrawingHotZone>(this);
        }
    }
}
