namespace Norvedex.Macro.API.Utils {
    /// <summary>
    /// Represent a collection of <see cref="NorvedexSynchronization"/>
    /// </summary>
    public class NorvedexSynchronizations : Norvedex.Macro.API.NorvedexWrapperObject, Norvedex.Macro.API.Utils.INorvedexCollectionOfElementsWithId<NorvedexSynchronization> {
        /// <summary>
        /// Item at index
        /// </summary>
        /// <param name="index">Item index (from 1 top array max index)</param>
        /// <returns>Matching NorvedexSynchronization</returns>
        public NorvedexSynchronization Item(int index) {
            return CastIfAny<NorvedexSynchronization>(NativeObject.InvokePropertyGet<NorvedexWrapperObject>("item", index));
        }

        /// <summary>
        /// Item by id
        /// </summary>
        /// <param name="objectId">Item ID</param>
        /// <returns>Matching NorvedexSynchronization</returns>
        public NorvedexSynchronization Item(NorvedexId objectId) {
            return CastIfAny<NorvedexSynchronization>(NativeObject.InvokePropertyGet<NorvedexWrapperObject>("item", (objectId is null)?null:objectId.Value));
        }
    
        /// <summary>
        /// Number of item in the collection
        /// </summary>
        public int Count {
            get {
                return NativeObject.InvokeFunction<int>("count");
            }
        }

        /// <summary>
        /// Get an enumerator to enumerate all the elements of the collection
        /// </summary>
        /// <returns>Enumerator</returns>
        public System.Collections.Generic.IEnumerator<NorvedexSynchronization> GetEnumerator() {
            return new CollectionEnumerator<NorvedexSynchronization>(this);
        }

        /// <summary>
        /// Get an enumerator to enumerate all the elements of the collection
        /// </summary>
        /// <returns>Enumerator</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new CollectionEnumerator<NorvedexSynchronization>(this);
        }
    }
}
