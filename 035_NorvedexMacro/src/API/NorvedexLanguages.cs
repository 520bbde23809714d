using Norvedex.Macro.API.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// Container class for NorvedexLanguage elements.
    /// </summary>
    public class NorvedexLanguages : NorvedexWrapperObject, INorvedexCollection<NorvedexLanguage>
    {
        /// <summary>
        /// This cast fails at access time if NativeObject is not a native languages collection.
        /// </summary>
        private MelvoDor.NorvedexLanguages NativeNorvedexLanguages => (MelvoDor.NorvedexLanguages)NativeObject;

        /// <summary>
        /// Returns the specified NorvedexLanguage element.
        /// </summary>
        /// <param name="index">Zero based index.</param>
        public NorvedexLanguage Item(int index)
        {
            // The zero-based index is forwarded unchanged to the native indexer.
            return CastIfAny<NorvedexLanguage>(NativeNorvedexLanguages[index]);
        }

        /// <summary>
        /// Number of elements in this collection.
        /// </summary>
        public int Count => NativeNorvedexLanguages.Count;

        #region IEnumerable

        /// <summary>
        /// Each call wraps a new native enumerator.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexLanguage>(NativeNorvedexLanguages.GetEnumerator());
        }

        /// <summary>
        /// Matches the non-generic enumerator so that both enumeration paths behave alike.
        /// </summary>
        IEnumerator<NorvedexLanguage> IEnumerable<NorvedexLanguage>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexLanguage>(NativeNorvedexLanguages.GetEnumerator());
        }
        #endregion
    }
}
