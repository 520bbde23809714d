/*
 * Stores string values in Redis under keys prefixed with "Cache.", wrapping each value in a
 * CacheItemElement that is serialized with Newtonsoft. Each operation opens a fresh client through
 * the CreateRedisClient factory using the Parameters string and disposes it before returning, so
 * no connection state is kept between calls. Insert and Update first call ExistsKey and then
 * delegate to InsertOrUpdate(CacheItemElement), the one write path, which also turns an absolute
 * expiration date into a time-to-live. Reads unwrap the stored element and return only its Value.
 */
using System;
using System.Linq;
using System.Text;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using StackExchange.Redis.Extensions.Core;
using StackExchange.Redis.Extensions.Newtonsoft;

namespace Norvedex.WebServiceFactory.Providers.Redis.Cache
{
    public class RedisCacheProvider : ICacheProvider
    {
        /// <summary>
        /// Factory that every method uses to get a client from the Parameters string; because it is
        /// static and settable, replacing it changes client creation for all instances at once.
        /// </summary>
        internal static Func<string, ICacheClient> CreateRedisClient { get; set; } = parameters =>
            new StackExchangeRedisCacheClient(new NewtonsoftSerializer(), parameters);

        public string Parameters { get; set; }

        /// <summary>
        /// Nothing to prepare, since each call builds its own client from Parameters.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Joins the non-empty parts with dots after the fixed "Cache" prefix: key "rates" with
        /// culture "fr" gives "Cache.fr.rates", key "rates" alone gives "Cache.rates", and two
        /// empty parts give just "Cache".
        /// </summary>
        private string BuildKey(string key, string culture = null)
        {
            var sb = new StringBuilder("Cache");

            if (!string.IsNullOrEmpty(culture))
            {
                sb.Append("." + culture);
            }

            if (!string.IsNullOrEmpty(key))
            {
                sb.Append("." + key);
            }

            return sb.ToString();
        }

        public void RemoveAll()
        {
            using (var client = CreateRedisClient(Parameters))
            {
                // BuildKey with empty parts yields "Cache", so the pattern "Cache*" selects every
                // key that starts with that prefix, whatever follows it.
                var keys = client.SearchKeys(BuildKey(string.Empty, string.Empty) + "*").ToList();

                client.RemoveAll(keys);
            }
        }

        public bool ExistsKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key cannot be null nor empty");
            }

            using (var client = CreateRedisClient(Parameters))
            {
                return client.Exists(BuildKey(key));
            }
        }

        public IQueryable<string> GetAll(System.Collections.Generic.IEnumerable<string> keys)
        {
            using (var client = CreateRedisClient(Parameters))
            {
                // Keys are prefixed the same way as in Get; an entry with no value comes back as
                // null and is mapped to a null string rather than dropped.
                var items = client.GetAll<CacheItemElement>(keys.Select(key => BuildKey(key)));

                return items.Values.Select(x => x?.Value).AsQueryable();
            }
        }

        public string Get(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key cannot be null nor empty");
            }

            using (var client = CreateRedisClient(Parameters))
            {
                var o = client.Get<CacheItemElement>(BuildKey(key));

                return o?.Value;
            }
        }

        public void InsertOrUpdate(CacheItemElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (string.IsNullOrEmpty(item.Key))
            {
                throw new ArgumentException("item.key cannot be null nor empty");
            }

            using (var client = CreateRedisClient(Parameters))
            {
                if (item.ExpirationDate != null)
                {
                    var diff = item.ExpirationDate.Value - DateTimeOffset.UtcNow;

                    // Rebuilding the span from its days, hours, minutes and seconds drops the
                    // fractional second: an expiration 1 day, 2 h, 3 min and 4.7 s away becomes a
                    // TTL of 1.02:03:04.
                    var expiration = new TimeSpan(diff.Days, diff.Hours, diff.Minutes, diff.Seconds);

                    client.Add(BuildKey(item.Key), item, expiration);
                }
                else
                {
                    client.Add(BuildKey(item.Key), item);
                }
            }
        }

        public void Insert(CacheItemElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // ExistsKey also rejects a null or empty key with ArgumentException before anything is
            // written.
            if (ExistsKey(item.Key))
            {
                throw new ArgumentException(string.Format("Key '{0}' already stored", item.Key));
            }

            InsertOrUpdate(item);
        }

        public void Update(CacheItemElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The prefixed key must already be present; otherwise KeyNotFoundException is thrown
            // and nothing is written.
            if (!ExistsKey(item.Key))
            {
                throw new System.Collections.Generic.KeyNotFoundException();
            }

            InsertOrUpdate(item);
        }

        /// <summary>
        /// The string overloads only build a CacheItemElement and pass it to the validating
        /// InsertOrUpdate, so an empty key still throws there.
        /// </summary>
        public void InsertOrUpdate(string key, string value)
        {
            var item = new CacheItemElement(key, value);

            InsertOrUpdate(item);
        }

        public void InsertOrUpdate(string key, string value, TimeSpan lifeTime)
        {
            var item = new CacheItemElement(key, value, lifeTime);

            InsertOrUpdate(item);
        }

        public void InsertOrUpdate(string key, string value, DateTimeOffset? offset)
        {
            var item = new CacheItemElement(key, value, offset);

            InsertOrUpdate(item);
        }

        public bool Remove(string key)
        {
            // Only null is rejected; an empty key maps to the bare "Cache" key. The client's
            // removal result is returned.
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            using (var client = CreateRedisClient(Parameters))
            {
                return client.Remove(BuildKey(key));
            }
        }
    }
}
