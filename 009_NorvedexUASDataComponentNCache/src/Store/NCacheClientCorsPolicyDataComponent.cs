/*
 * Stores CORS origin entries in NCache, one entry per origin under a lowercased key, and reads
 * them back by origin. Every inserted entry carries the shared CORS set tag.
 */
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alachisoft.NCache.Web.Caching;
using Alachisoft.NCache.Runtime.Caching;

namespace Norvedex.UAS.DataComponent.NCache.Store
{
    public class NCacheClientCorsPolicyDataComponent : ICorsPolicyDataComponent
    {
        private readonly Cache _cache;
        private const string CorsSetKey = "Uas:Cors";
        public    NCacheClientCorsPolicyDataComponent(string parameters)
        {
            _cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(parameters);
        }
        /// <summary>
        /// Keys ignore case: origin "App.Local" becomes "uas:cors:app.local", so Get finds it
        /// whatever casing the caller passes.
        /// </summary>
        string BuildKey(string key)
        {
            return string.Concat("Uas:Cors:", key).ToLowerInvariant();
        }
        public void InsertOrUpdate(IEnumerable<ClientCorsOrigin> items)
        {
            Tag[] tags =
            {
                new Tag(CorsSetKey)
            };
            // Entries with a null origin are skipped because they would have no key, and Insert
            // replaces any entry already stored under the same key.
            foreach (var item in items.Where(x => x.Origin != null))
            {
                _cache.Insert(BuildKey(item.Origin), item, tags);
            }
        }

        public ClientCorsOrigin Get(string origin)
        {
            // Returns null when nothing is stored under the key or the stored object is not a
            // ClientCorsOrigin.
            return _cache.Get(BuildKey(origin)) as ClientCorsOrigin;
        }
    }
}
