/*
 * Wraps a native collection of drawing items, giving lookup through Item, a Count and non-generic
 * enumeration. Each enumerator fetches items lazily, with one Item call per position, rather than
 * copying the collection.
 */
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API.Drawings
{
    public class DrawingItemCollection : NorvedexCOMObject, IEnumerable
    {
        public DrawingItemCollection(object obj) : base(obj) { }

        public DrawingItem Item(object item)
        {
            var tmp = nativeObject.Item(item);
            // A null native result comes back as null, not as a wrapper.
            return tmp != null ? new DrawingItem(tmp) : null;
        }

        public int Count => nativeObject.Count;

        public IEnumerator GetEnumerator()
        {
            return new DrawingItemCollectionEnumerator(this);
        }

        public class DrawingItemCollectionEnumerator : IEnumerator
        {
            private readonly DrawingItemCollection _collection;
            private readonly int _size;
            private int _pos = -1;

            public DrawingItemCollectionEnumerator(DrawingItemCollection collection)
            {
                _collection = collection;
                // Count is read only once here, so later changes to the native collection do not
                // change how many steps MoveNext allows.
                _size = collection.Count;
            }

            object IEnumerator.Current => _collection.Item(_pos);

            public bool MoveNext()
            {
                // Pre-increment moves from -1 to 0 first: with a count of 3, positions 0, 1 and 2
                // return true and the fourth call returns false.
                return ++_pos < _size;
            }

            public void Reset()
            {
                _pos = -1;
            }
        }
    }
}
