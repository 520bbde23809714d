/*
 * Wraps a native point collection so callers can index it or walk it with foreach, with Item
 * wrapping each native element in a new DrawingPoint. The nested enumerator walks positions from 0
 * upward.
 */
using System.Collections;

namespace Norvedex.Macro.API.Drawings
{
    public class DrawingPointCollection : NorvedexCOMObject, IEnumerable
    {
        public DrawingPointCollection(object obj) : base(obj)
        {
        }

        public DrawingPoint Item(object item)
        {
            return new DrawingPoint(nativeObject.Item(item));
        }

        public int Count
        {
            get { return (int)nativeObject.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return new DrawingPointCollectionEnumerator(this);
        }

        public class DrawingPointCollectionEnumerator : IEnumerator
        {
            private readonly DrawingPointCollection _collection;
            private readonly int _size;
            private int _pos = -1;

            public DrawingPointCollectionEnumerator(DrawingPointCollection collection)
            {
                _collection = collection;
                // Count is read once, so later changes to the collection go unseen; with 3 points,
                // MoveNext gives positions 0, 1 and 2, then false.
                _size = collection.Count;
            }

            object IEnumerator.Current
            {
                get { return _collection.Item(_pos); }
            }

            public bool MoveNext()
            {
                return ++_pos < _size;
            }

            public void Reset()
            {
                _pos = -1;
            }
        }
    }
}
