/*
 * Wraps a native profile collection so callers get NorvedexProfile items by index, a count, and
 * both plain and generic enumeration; every member reads the native collection directly, so
 * native-side changes show up on the next call.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API
{
    public class NorvedexProfiles : NorvedexWrapperObject, INorvedexCollection<NorvedexProfile>
    {
        private MelvoDor.NorvedexProfiles NativeNorvedexProfiles { get { return (MelvoDor.NorvedexProfiles)this.NativeObject; } }

        /// <summary>
        /// The index goes unchanged to the native indexer, which decides its valid range.
        /// </summary>
        public NorvedexProfile Item(int index)
        {
            return CastIfAny<NorvedexProfile>(NativeNorvedexProfiles[index]);
        }

        public int Count { get { return NativeNorvedexProfiles.Count; } }

        public IEnumerator GetEnumerator()
        {
            // Both enumerators yield NorvedexProfile wrappers over the native enumerator.
            return new NativeCollectionEnumerator<NorvedexProfile>(NativeNorvedexProfiles.GetEnumerator());
        }

        IEnumerator<NorvedexProfile> IEnumerable<NorvedexProfile>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexProfile>(NativeNorvedexProfiles.GetEnumerator());
        }
    }
}
