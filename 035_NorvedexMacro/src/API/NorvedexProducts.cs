/*
 * Presents a native product collection as a typed collection of NorvedexProduct. Lookups by index
 * or by NorvedexId go to NativeObject.Item and are passed through CastIfAny, and both enumerators
 * hand the work to CollectionEnumerator over this wrapper.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;
using MelvoDor;

namespace Norvedex.Macro.API {
    #region Generated

    public class NorvedexProducts : NorvedexWrapperObject, INorvedexCollectionOfElementsWithId<NorvedexProduct> {
        #region Implementation of INorvedexCollectionOfElementsWithId<NorvedexProduct>

        public NorvedexProduct Item(int index) { return CastIfAny<NorvedexProduct>(NativeObject.Item(index)); }

        /// <summary>
        /// A null objectId is not rejected here; the ?. operator passes null straight to the native
        /// Item call.
        /// </summary>
        public NorvedexProduct Item(NorvedexId objectId) { return CastIfAny<NorvedexProduct>(NativeObject.Item(objectId?.Value)); }

        #endregion
        #region Implementation of INorvedexCollection<NorvedexProduct>

        public int Count => (int)NativeObject.Count;

        #endregion
        #region Implementation of IEnumerable

        public IEnumerator GetEnumerator() { return new CollectionEnumerator<NorvedexProduct>(this); }

        #endregion
        #region Implementation of IEnumerable<NorvedexProduct>

        /// <summary>
        /// Returns the same enumerator type as the non-generic version, so typed and untyped
        /// enumeration behave alike.
        /// </summary>
        IEnumerator<NorvedexProduct> IEnumerable<NorvedexProduct>.GetEnumerator() { return new CollectionEnumerator<NorvedexProduct>(this); }

        #endregion
    }

    #endregion
}
