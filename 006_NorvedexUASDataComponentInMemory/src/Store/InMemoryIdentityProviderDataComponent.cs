/*
 * Holds identity providers in a shared MemoryCache keyed by the lowercased provider name. Get
 * reads one provider by name and returns null for a null or unknown key, while GetAll returns
 * every cached value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.InMemory.Store
{
    public class InMemoryIdentityProviderDataComponent : IIdentityProviderDataComponent
    {
        private static readonly MemoryCache Cache = new MemoryCache(Guid.NewGuid().ToString());
        private static readonly CacheItemPolicy Policy = new CacheItemPolicy();

        public IdentityProvider? Get(string? key)
        {
            return key == null ? null : Cache.Get(key.ToLowerInvariant()) as IdentityProvider;
        }

        /// <summary>
        /// Select and Cast are deferred, so the cache is read when the result is enumerated, not
        /// when GetAll is called.
        /// </summary>
        public IEnumerable<IdentityProvider> GetAll() => Cache.Select(x => x.Value).Cast<IdentityProvider>();

        public void InsertOrUpdate(IEnumerable<IdentityProvider> items)
        {
            foreach (var item in items)
            {
                // A provider whose name differs from a stored one only in case replaces it.
                Cache.Set(item.Name.ToLowerInvariant(), item, Policy);
            }
        }
    }
}
