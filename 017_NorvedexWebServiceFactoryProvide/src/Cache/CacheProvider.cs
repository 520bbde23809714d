/*
 * Keeps string values in a private in-memory cache, each wrapped in a CacheItemElement with its
 * key and an optional absolute expiration. Initialize creates the backing MemoryCache and must run
 * before any other member, because every method reads _cache. Insert, Update and the convenience
 * overloads all pass through InsertOrUpdate(CacheItemElement), which checks the key and picks the
 * expiry policy. RemoveAll replaces the whole store instead of deleting entries.
 */
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;

namespace Norvedex.WebServiceFactory.Providers.Cache
{
    public class CacheProvider : ICacheProvider
    {
        /// <summary>
        /// Initialize and RemoveAll name it with a fresh Guid, so each provider instance has a
        /// store of its own.
        /// </summary>
        private MemoryCache _cache;

        #region Properties

        public string Parameters { get; set; }

        #endregion

        #region Methods

        public bool ExistsKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("key cannot be null nor empty");

            return _cache.Contains(key);
        }

        #endregion

        #region ICacheProvider Members

        public string Get(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("key cannot be null nor empty");

            // A missing or expired key gives null rather than an exception, as does an entry that
            // is not a CacheItemElement.
            var item = _cache.Get(key) as CacheItemElement;
            return item?.Value;
        }

        public IQueryable<string> GetAll(IEnumerable<string> keys)
        {
            // Enumerates every entry now in the store; the Cast holds because entries are only
            // written through InsertOrUpdate, as CacheItemElement.
            return _cache.Select(kvp => kvp.Value).Cast<CacheItemElement>().Select(x => x.Value).AsQueryable();
        }

        public void Initialize()
        {
            _cache = new MemoryCache(Guid.NewGuid().ToString());
        }

        public void Insert(CacheItemElement item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // A null or empty key fails here in ExistsKey with its own ArgumentException, before
            // the key check in InsertOrUpdate is reached.
            if (ExistsKey(item.Key))
                throw new ArgumentException("Key '" + item.Key + "' already stored");

            InsertOrUpdate(item);
        }

        public void Update(CacheItemElement item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (!ExistsKey(item.Key))
                throw new KeyNotFoundException();

            InsertOrUpdate(item);
        }

        public void InsertOrUpdate(CacheItemElement item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (string.IsNullOrEmpty(item.Key))
                throw new ArgumentException("Key cannot be null nor empty");

            // With an expiration date, the absolute-expiry overload of Set is used; otherwise a
            // default CacheItemPolicy keeps the entry until it is removed or evicted.
            if (item.ExpirationDate.HasValue)
                _cache.Set(item.Key, item, item.ExpirationDate.Value);
            else
                _cache.Set(item.Key, item, new CacheItemPolicy());
        }

        public void InsertOrUpdate(string key, string value)
        {
            var cacheItem = new CacheItemElement(key, value);
            InsertOrUpdate(cacheItem);
        }

        public void InsertOrUpdate(string key, string value, TimeSpan lifeTime)
        {
            var cacheItem = new CacheItemElement(key, value, lifeTime);
            InsertOrUpdate(cacheItem);
        }

        public void InsertOrUpdate(string key, string value, DateTimeOffset? offset)
        {
            var cacheItem = new CacheItemElement(key, value, offset);
            InsertOrUpdate(cacheItem);
        }

        public bool Remove(string key)
        {
            // ExistsKey throws on a null or empty key, so Remove returns false only for a
            // well-formed key that is absent.
            if (!ExistsKey(key))
                return false;

            _cache.Remove(key);
            return true;
        }

        public void RemoveAll()
        {
            var newCache = new MemoryCache(Guid.NewGuid().ToString());
            // Swapping in a new instance clears everything at once; a caller that already read the
            // old reference keeps working against the previous contents.
            Interlocked.Exchange(ref _cache, newCache);
        }

        #endregion
    }
}
