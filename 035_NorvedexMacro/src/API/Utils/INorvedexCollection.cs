/*
 * Internal collection contracts: a counted, enumerable sequence read by position, extended with
 * lookup by NorvedexId.
 */
using System.Collections.Generic;

namespace Norvedex.Macro.API.Utils
{
    internal interface INorvedexCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        T Item(int index);
    }

    internal interface INorvedexCollectionOfElementsWithId<T> : INorvedexCollection<T>
    {
        T Item(NorvedexId objectId);
    }
}
