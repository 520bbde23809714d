/*
 * Wraps a native collection so it can be indexed and enumerated as T: Item wraps each native entry
 * in a new T, and the enumerator asks Item for positions from 0 up to Count.
 */
using System;
using System.Collections;

namespace Norvedex.Macro.API.Drawings
{
    public class DrawingCollection<T> : NorvedexCOMObject, IEnumerable
    {
        public DrawingCollection(object obj) : base(obj)
        {
        }

        public T Item(object item)
        {
            dynamic databaseObject = nativeObject.Item(item);
            // A null entry gives null; otherwise the entry is passed to T's constructor.
            return databaseObject == null ? null : (dynamic)Activator.CreateInstance(typeof(T), databaseObject);
        }

        public int Count => (int)nativeObject.Count;

        public IEnumerator GetEnumerator()
        {
            return new DrawingCollectionEnumerator<T>(this);
        }
    }

    public class DrawingCollectionEnumerator<T> : IEnumerator
    {
        readonly DrawingCollection<T> _collection;
        readonly int _size;
        int _pos = -1;

        public DrawingCollectionEnumerator(DrawingCollection<T> collection)
        {
            _collection = collection;
            // The size is read once here, so with 3 entries MoveNext succeeds for positions 0, 1
            // and 2 and fails at 3.
            _size = collection.Count;
        }

        public bool MoveNext()
        {
            return ++_pos < _size;
        }

        public void Reset()
        {
            _pos = -1;
        }

        object IEnumerator.Current => _collection.Item(_pos);
    }
}
