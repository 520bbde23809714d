/*
 * Keeps CORS origin entries in a shared MemoryCache keyed by the lowercased origin. A lookup
 * therefore matches an origin in any case, and it returns null when the origin is null or not
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.InMemory.Store
{
    public class InMemoryCorsPolicyDataComponent : ICorsPolicyDataComponent
    {
        private static readonly MemoryCache Cache = new MemoryCache(Guid.NewGuid().ToString());
        private static readonly CacheItemPolicy Policy = new CacheItemPolicy();

        public ClientCorsOrigin? Get(string? origin)
        {
            return origin == null ? null : Cache.Get(origin.ToLowerInvariant()) as ClientCorsOrigin;
        }

        public void InsertOrUpdate(IEnumerable<ClientCorsOrigin> items)
        {
            // Items with a null Origin are skipped. A later item with the same origin, in any
            // case, replaces the earlier one.
            foreach (var item in items.Where(x => x.Origin != null))
            {
                Cache.Set(item.Origin.ToLowerInvariant(), item, Policy);
            }
        }
    }
}
