/*
 * Caches identity provider definitions in NCache. Each provider is stored as an
 * IdentityProviderSerializable. Its parameter dictionary is written as a JSON string on insert and
 * parsed back into a string-to-object dictionary on read, so the cached value holds only two
 * strings. Every entry carries the shared provider tag, which GetAll queries to list all
 * providers.
 */
using Alachisoft.NCache.Web.Caching;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Logs;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alachisoft.NCache.Runtime.Caching;

namespace Norvedex.UAS.DataComponent.NCache.Store
{
    /// <summary>
    /// Cache form of an identity provider: its name plus its parameters as JSON text.
    /// </summary>
    [Serializable]
    public class IdentityProviderSerializable
    {
        public string Name { get; set; }
        public string Parameters { get; set; }
    }
    public class NCacheIdentityProviderDataComponent : IIdentityProviderDataComponent
    {
        private readonly Cache _cache;
        private const string IdentityProviderSetKey = "Uas:IdentityProviders";

        public NCacheIdentityProviderDataComponent(string parameters)
        {
            _cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(parameters);
        }
        private string BuildKey(string key)
        {
            return string.Concat("Uas:IdentityProviders:", key).ToLowerInvariant();
        }
        public IdentityProvider Get(string key)
        {
            if (key == null)
            {
                return null;
            }

            // A missing key and a value of another type both yield null.
            var item = _cache.Get(BuildKey(key)) as IdentityProviderSerializable;

            if(item == null)
            {
                return null;
            }

            // Parameters are rebuilt from JSON, so nested objects and arrays come back as Json.NET
            // token objects and whole numbers come back as long.
            return new IdentityProvider() { 
                Name = item.Name, 
                Parameters = JsonConvert.DeserializeObject<Dictionary<String, Object>>(item.Parameters)
            };
        }

        public IEnumerable<IdentityProvider> GetAll()
        {
            // The null-conditional operator turns a null tag result into a null return.
            var items = _cache.GetByTag(new Tag(IdentityProviderSetKey))?.Values;

            if (items == null)
            {
                return null;
            }

            var list = new List<IdentityProvider>();

            // Each tagged value is cast to IdentityProviderSerializable and converted in the same
            // way as Get converts it.
            foreach (IdentityProviderSerializable item in items)
            {
                IdentityProvider idProvider =  new IdentityProvider()
                {
                    Name = item.Name,
                    Parameters = JsonConvert.DeserializeObject<Dictionary<String, Object>>(item.Parameters)
                };
                list.Add(idProvider);
            }
            return list;
        }


        public void InsertOrUpdate(IEnumerable<IdentityProvider> items)
        {
            // One tag array is shared by all the entries inserted in this call.
            Tag[] tags =
          {
                new Tag(IdentityProviderSetKey)
            };

            foreach (var item in items)
            {
                var data = new IdentityProviderSerializable()
                {
                    Name = item.Name,
                    Parameters = JsonConvert.SerializeObject(item.Parameters)
                };
                // Entries are keyed by lowercased name, so "ProviderA" and "providera" replace
                // each other.
                this._cache.Insert(BuildKey(item.Name), data, tags);
            }
        }
    }
}
