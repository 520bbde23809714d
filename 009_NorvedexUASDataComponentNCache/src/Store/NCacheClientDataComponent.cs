/*
 * Keeps client records in NCache, keyed by lowercased client id, and supports lookup, insert or
 * replace, and removal. FindClient wraps the synchronous lookup in a task.
 */
using Alachisoft.NCache.Web.Caching;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Norvedex.UAS.DataComponent.NCache.Store
{
    public class NCacheClientDataComponent : IClientDataComponent
    {
        private readonly Cache _cache;
        private const string ClientsSetKey = "Uas:Clients";

        public NCacheClientDataComponent(string parameters)
        {
            _cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(parameters);
        }
        string BuildKey(string key)
        {
            return string.Concat("Uas:Clients:", key).ToLowerInvariant();
        }
        public Client Get(string key)
        {
            // A null id returns null before any key is built.
            if (key == null)
            {
                return null;
            }
           

            // This builds the same key as BuildKey, so ids that differ only in case map to one
            // entry.
            return this._cache.Get(string.Concat("Uas:Clients:", key).ToLowerInvariant()) as Client;
        }

        public void InsertOrUpdate(Client item)
        {
            // The single client is wrapped in an array so that both overloads share one insert
            // path.
            InsertOrUpdate(new Client[] { item });
        }

        public void InsertOrUpdate(IEnumerable<Client> items)
        {
            foreach (var item in items)
            {
                // Insert overwrites any existing entry for the same client id, and no tags are
                // attached.
                _cache.Insert(BuildKey(item.ClientId), item);
            }
        }


        public bool Remove(string key)
        {
            // Removing a missing key is not an error, and the method returns true in both cases.
            if (_cache.Contains(BuildKey(key)))
            {
                _cache.Remove(BuildKey(key));
            }
            return true;
        }

        public async Task<Client> FindClient(string clientId)
        {
            // The cache call runs on a thread-pool thread so that callers can await it.
            return await Task.Run(
                () =>
                {
                    return Get(clientId);
                });
        }
    }
}
