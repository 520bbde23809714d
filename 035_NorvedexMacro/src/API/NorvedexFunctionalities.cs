using Norvedex.Macro.API.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// Container class for NorvedexFunctionality elements.
    /// </summary>
    public class NorvedexFunctionalities : NorvedexWrapperObject, INorvedexCollectionOfElementsWithId<NorvedexFunctionality>
    {
        /// <summary>
        /// This cast fails at access time if NativeObject is not a native functionalities
        /// collection.
        /// </summary>
        private MelvoDor.NorvedexFunctionalities NativeNorvedexFunctionalities => (MelvoDor.NorvedexFunctionalities)NativeObject;

        /// <summary>
        /// Returns the specified NorvedexFunctionality element.
        /// </summary>
        /// <param name="index">Zero based index.</param>
        public NorvedexFunctionality Item(int index)
        {
            // The zero-based index is forwarded unchanged to the native indexer.
            return CastIfAny<NorvedexFunctionality>(NativeNorvedexFunctionalities[index]);
        }

        /// <summary>
        /// Returns the NorvedexFunctionality element with the specified ID.
        /// </summary>
        /// <param name="objectId">The object id of the element to retrieve.</param>
        public NorvedexFunctionality Item(NorvedexId objectId)
        {
            // A null id goes to the native indexer as null, selecting the same native indexer that
            // is keyed by id value.
            return CastIfAny<NorvedexFunctionality>(NativeNorvedexFunctionalities[objectId?.Value]);
        }

        /// <summary>
        /// Number of elements in this collection.
        /// </summary>
        public int Count => NativeNorvedexFunctionalities.Count;

        #region IEnumerable

        /// <summary>
        /// Each call wraps a new native enumerator.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexFunctionality>(NativeNorvedexFunctionalities.GetEnumerator());
        }

        /// <summary>
        /// Matches the non-generic enumerator so that foreach and LINQ behave the same.
        /// </summary>
        IEnumerator<NorvedexFunctionality> IEnumerable<NorvedexFunctionality>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexFunctionality>(NativeNorvedexFunctionalities.GetEnumerator());
        }
        #endregion
    }
}
