/*
 * Wraps the native user collection, giving NorvedexUser items by index, a count, and plain or
 * generic enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API
{
    public class NorvedexUsers : NorvedexWrapperObject, INorvedexCollection<NorvedexUser>
    {
        private MelvoDor.NorvedexUsers NativeNorvedexUsers { get { return (MelvoDor.NorvedexUsers)this.NativeObject; } }

        /// <summary>
        /// The index is forwarded as is; its valid range is the native collection's.
        /// </summary>
        public NorvedexUser Item(int index)
        {
            return CastIfAny<NorvedexUser>(NativeNorvedexUsers[index]);
        }

        public int Count { get { return NativeNorvedexUsers.Count; } }

        public IEnumerator GetEnumerator()
        {
            // Both enumerators wrap the native one so items are yielded as NorvedexUser.
            return new NativeCollectionEnumerator<NorvedexUser>(NativeNorvedexUsers.GetEnumerator());
        }

        /// <summary>
        /// Each call requests a native enumerator through GetEnumerator and wraps it.
        /// </summary>
        IEnumerator<NorvedexUser> IEnumerable<NorvedexUser>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexUser>(NativeNorvedexUsers.GetEnumerator());
        }
    }
}
