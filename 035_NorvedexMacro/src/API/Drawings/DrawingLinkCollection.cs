/*
 * Makes a native drawing-link collection usable with foreach by wrapping each item it returns in a
 * new DrawingLink. The nested enumerator reads Count once and then asks Item for positions 0 up to
 * that count minus one.
 */
using System.Collections;


namespace Norvedex.Macro.API.Drawings
{
    public class DrawingLinkCollection : NorvedexCOMObject, IEnumerable
    {
        public DrawingLink Item(object item)
        {
            // A new wrapper is built on every call, so two calls with the same key return separate
            // objects.
            return new DrawingLink(this.nativeObject.Item(item));
        }

        public int Count
        {
            get
            {
                return (int)this.nativeObject.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new DrawingLinkCollectionEnumerator(this);
        }

        public DrawingLinkCollection(object obj)
            : base(obj)
        {
        }

        public class DrawingLinkCollectionEnumerator: IEnumerator
        {
            private readonly int _size;
            private int _pos = -1;
            private readonly DrawingLinkCollection _collection;

            public DrawingLinkCollectionEnumerator(DrawingLinkCollection collection)
            {
                _collection = collection;
                // The size is taken only once, so the number of steps stays fixed even if the
                // native collection changes later.
                _size = collection.Count;
            }

            object IEnumerator.Current{
                get
                    {
                        // Each read fetches the item again. Before the first MoveNext the index is
                        // still -1.
                        return _collection.Item(_pos);
                    }
            }

            public bool MoveNext()
            {
                // With a size of 2, the calls return true, true, false, leaving _pos at 2.
                return (++_pos < _size);
            }

            public void Reset()
            {
                // The size is not read again here, so the original count still applies.
                _pos = -1;
            }
        }
    }
}
