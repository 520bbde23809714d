/*
 * Wraps a dynamic native hot-zone object and a collection of them, giving property lookup, item
 * access and enumeration. The enumerator reads Count once, then walks positions upward from 0,
 * fetching each item through Item on every Current read.
 */
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API.Drawings
{
    public class DrawingHotZone : NorvedexCOMObject
    {
        public DrawingHotZone(dynamic obj):base((object)obj)
        {
            
        }

        public dynamic GetProp(string property)
        {
            return nativeObject.GetProp(property);
        }

    }

    public class DrawingHotZoneCollection : NorvedexCOMObject, IEnumerable
    {
        public DrawingHotZoneCollection(dynamic obj) : base((object)obj)
        {

        }

        /// <summary>
        /// Returns null instead of a wrapper when the native lookup yields null.
        /// </summary>
        public DrawingHotZone Item(dynamic item)
        {
            dynamic attr = nativeObject.Item(item);
            return attr != null
                ? new DrawingHotZone(attr)
                : null;
        }

        public class DrawingHotZoneCollectionEnumerator : IEnumerator
        {
            private readonly int _size;
            private int _pos = -1;
            private readonly DrawingHotZoneCollection _collection;


            public DrawingHotZoneCollectionEnumerator(DrawingHotZoneCollection collection)
            {
                _collection = collection;
                // Because Count is read only here, later changes to the collection do not affect
                // MoveNext.
                _size = collection.Count;
            }

            /// <summary>
            /// Each read builds a new wrapper; before the first MoveNext, -1 is passed.
            /// </summary>
            object IEnumerator.Current => _collection.Item(_pos);

            public bool MoveNext()
            {
                // With Count 2, calls return true, true, then false.
                return ++_pos < _size;
            }

            public void Reset()
            {
                _pos = -1;
            }

        }

        public int Count => nativeObject.Count;

        public IEnumerator GetEnumerator()
        {
            return new DrawingHotZoneCollectionEnumerator(this);
        }
    }
}
