using System.Collections;

namespace Norvedex.Macro.API.Drawings
{
    /// <summary>
    /// A collection of DrawingObjects that allows the user to iterate through the drawing in a project.
    /// </summary>
    public class DrawingObjectCollection : NorvedexCOMObject, IEnumerable
    {
        public DrawingObjectCollection(dynamic obj) : base((object)obj)
        {
        }

        /// <summary>
        /// Returns a DrawingObject in the collection based on specified index, or name.
        /// </summary>
        /// <param name="item">If item is an integer, it is the index in the collection to return, else
        /// the name of the DrawingObject to return.</param>
        /// <returns>The DrawingObject with the specified name or index.</returns>
        public DrawingObject Item(object item)
        {
            // The argument is passed through untouched, so the native collection alone decides
            // whether it is read as an index or a name, and what happens when nothing matches.
            return new DrawingObject(nativeObject.Item(item));
        }

        /// <summary>
        /// Returns the number of DrawingObjects in the collection.
        /// </summary>
        /// <returns>The number of DrawingObjects.</returns>
        public int Count => (int) nativeObject.Count;

        public IEnumerator GetEnumerator()
        {
            // Each call returns a new enumerator, so separate foreach loops keep separate
            // positions.
            return new DrawingObjectCollectionEnumerator(this);
        }

        public class DrawingObjectCollectionEnumerator : IEnumerator
        {
            private readonly DrawingObjectCollection _collection;
            private readonly int _size;
            /// <summary>
            /// Starts before the first element so the first MoveNext lands on index zero.
            /// </summary>
            int _pos = -1;
            public DrawingObjectCollectionEnumerator(DrawingObjectCollection collection)
            {
                _collection = collection;
                // The count is read once here; drawings added or removed during iteration are not
                // seen, and Item may then be asked for an index that no longer exists.
                _size = collection.Count;
            }

            /// <summary>
            /// Each read asks the native collection again and wraps the result in a new
            /// DrawingObject.
            /// </summary>
            object IEnumerator.Current => _collection.Item(_pos);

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
