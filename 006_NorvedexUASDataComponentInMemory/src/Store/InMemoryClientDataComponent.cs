/*
 * Stores clients in a process-wide MemoryCache keyed by the lowercased client id, so lookups
 * ignore case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.InMemory.Store
{
    public class InMemoryClientDataComponent : IClientDataComponent
    {
        /// <summary>
        /// Static, so every instance of this class shares one cache.
        /// </summary>
        private static readonly MemoryCache Cache = new MemoryCache(Guid.NewGuid().ToString());
        /// <summary>
        /// A default CacheItemPolicy sets no expiration time, so an entry stays until it is
        /// overwritten.
        /// </summary>
        private static readonly CacheItemPolicy Policy = new CacheItemPolicy();

        public Task<Client?> FindClient(string? clientId)
        {
            // A null id or a missing entry gives a new, empty Client instead of null. For example,
            // FindClient("App") finds an entry stored as "app".
            var client = (clientId != null ? Cache.Get(clientId.ToLowerInvariant()) as Client : null) ?? new Client();
            return Task.FromResult<Client?>(client);
        }

        public void InsertOrUpdate(Client item)
        {
            Cache.Set(item.ClientId.ToLowerInvariant(), item, Policy);
        }

        public void InsertOrUpdate(IEnumerable<Client> items)
        {
            foreach (var item in items)
            {
                InsertOrUpdate(item);
            }
        }
    }
}
