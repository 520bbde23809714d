/*
 * Contract of a pluggable string cache: keys map to string values, with an expiry given as a span,
 * as an absolute time or not at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norvedex.WebServiceFactory.Models;

namespace Norvedex.WebServiceFactory.Interfaces
{
    /// <summary>
    /// Cache provider named by the configuration's Cache.Type.
    /// </summary>
    public interface ICacheProvider : IPlugin
    {
        void Initialize();

        string Get(string key);
        /// <summary>
        /// Reads several keys in one call and gives the values back as a query.
        /// </summary>
        IQueryable<string> GetAll(IEnumerable<string> keys);
        void Insert(CacheItemElement item);
        void Update(CacheItemElement item);
        void InsertOrUpdate(CacheItemElement item);
        void InsertOrUpdate(string key, string value);
        void InsertOrUpdate(string key, string value, TimeSpan lifeTime);
        void InsertOrUpdate(string key, string value, DateTimeOffset? offset);
        bool Remove(string key);
        void RemoveAll();
    }
}
