/*
 * Keeps scopes in a shared MemoryCache keyed by the scope name as given, without lowercasing. It
 * answers lookups for named scopes or for all scopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.InMemory.Store
{
    public class InMemoryScopeDataComponent : IScopeDataComponent
    {
        private static readonly MemoryCache Cache = new MemoryCache(Guid.NewGuid().ToString());
        private static readonly CacheItemPolicy Policy = new CacheItemPolicy();

        public Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames)
        {
            // GetValues looks up every requested name in one call. The ?? supplies an empty
            // sequence when it returns null.
            return Task.FromResult(Cache.GetValues(scopeNames)?.Values.Cast<Scope>() ?? Enumerable.Empty<Scope>());
        }

        public Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly)
        {
            // ToList takes a snapshot of every cached value; publicOnly does not filter it.
            return Task.FromResult<IEnumerable<Scope>>(Cache.Select(x => x.Value as Scope).ToList());
        }

        public void InsertOrUpdate(IEnumerable<Scope> items)
        {
            foreach (var item in items)
            {
                // A scope with an existing name replaces the stored one.
                Cache.Set(item.Name, item, Policy);
            }
        }
    }
}
