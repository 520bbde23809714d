/*
 * Caches scope definitions in NCache under lowercased names. Each scope gets two tags. The shared
 * scope tag is what GetScopesAsync queries to list all scopes. The scope's own key is what
 * FindScopesAsync uses to fetch several named scopes in one any-tag query.
 */
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alachisoft.NCache.Web.Caching;
using System.Threading.Tasks;
using Alachisoft.NCache.Runtime.Caching;

namespace Norvedex.UAS.DataComponent.NCache.Store
{
    public class NCacheScopeDataComponent : IScopeDataComponent
    {
        private readonly Cache _cache;
        private const string ScopeSetKey = "Uas:Scopes";
        public NCacheScopeDataComponent(string parameters)
        {
            _cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(parameters);
        }
        private string BuildKey(string key)
        {
            return string.Concat("Uas:Scopes:", key).ToLowerInvariant();
        }
        public Scope Get(string key)
        {
            if (key == null)
            {
                return null;
            }
            return this._cache.Get(BuildKey(key)) as Scope;
        }

        public void InsertOrUpdate(Scope item)
        {
            InsertOrUpdate(new Scope[] { item });
        }

        public void InsertOrUpdate(IEnumerable<Scope> items)
        {
            // A null collection is ignored instead of throwing.
            if (items == null)
            {
                return;
            }
            // The tag array is reused across iterations, and both slots are refilled for each
            // scope before it is inserted.
            Tag[] tags = new Tag[2];
            foreach (var item in items)
            {
                tags[0] = new Tag(ScopeSetKey);
                // The per-scope tag equals the cache key, for example "uas:scopes:openid" for
                // scope "OpenId".
                tags[1] = new Tag(this.BuildKey(item.Name));
                _cache.Insert(BuildKey(item.Name), item, tags);
            }
        }

        /// <summary>
        /// The method contains no await, so it runs synchronously and returns an already completed
        /// task.
        /// </summary>
        public async Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames)
        {
            if (scopeNames == null)
            {
                return null;
            }

            // Count enumerates the names once to size the array, and the loop enumerates them a
            // second time.
            Tag[] tags = new Tag[scopeNames.Count()];

            int index = 0;
            foreach(var name in scopeNames)
            {
                tags[index] = new Tag(BuildKey(name));
                index++;
            }

            // The query matches any entry that carries at least one of the tags, so names with no
            // cached scope add nothing to the result.
            var items = _cache.GetByAnyTag(tags);

            if (items == null)
            {
                return null;
            }

            return items.Values.Cast<Scope>();
        }

        public async Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly)
        {
            // Lists scopes by the shared tag, and a null query result is returned as null.
            var items = _cache.GetByTag(new Tag(ScopeSetKey));

            if (items == null)
            {
                return null;
            }

            return items.Values.Cast<Scope>();
        }
    }
}
