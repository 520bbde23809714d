/*
 * Holds tokens in NCache under lowercased keys built from each token's Key. Insert also tags each
 * token with a lowercased per-subject key, which GetAll queries to list a subject's tokens. Insert
 * then writes the token a second time under that subject key as a plain entry.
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
    public class NCacheTokenOperationalStore 
    {
        private readonly Cache _cache;


        public NCacheTokenOperationalStore(string parameters)
        {
            _cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(parameters);
        }
        /// <summary>
        /// Subject "User1" gives "uas:token-subject:user1", which serves both as a tag and as a
        /// cache key.
        /// </summary>
        string BuildSubjectKey(string subject)
        {
            return string.Concat("Uas:token-subject:", subject).ToLowerInvariant();
        }
        string BuildKey(Token item)
        {
            return BuildKey(item.Key);
        }
        string BuildKey(string key)
        {
            return string.Concat("Uas:Token:", key).ToLowerInvariant();
        }
        public void Remove(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
           
            // If nothing is stored under the key, the method returns before Remove is attempted.
            if (_cache.Get(BuildKey(key)) == null)
            {
                return;
            }

            _cache.Remove(BuildKey(key));
        }


        public void InsertOrUpdate(Token item)
        {
            if (item == null)
            {
                return;
            }

            // Only tokens whose expiry is still in the future are stored, and expired tokens are
            // dropped without notice.
            if (item.Expiry.ToUniversalTime() > DateTimeOffset.UtcNow)
            {
                _cache.Insert(BuildKey(item), item, new[] { new Tag(BuildSubjectKey(item.SubjectId)) });
                // This plain entry holds whichever token for the subject was inserted last,
                // because each insert overwrites it.
                _cache.Insert(BuildSubjectKey(item.SubjectId), item);
            }
        }

        public Token Get(string key)
        {
            return _cache.Get(BuildKey(key)) as Token;
        }

        public IEnumerable<Token> GetAll(string subject)
        {
            // Looks up by the subject tag Insert gives each token.
            var items = _cache.GetByTag(new Tag(BuildSubjectKey(subject)));
           
            if (items == null)
            {
                return null;
            }

            // Every value found under the tag is cast to Token.
            return items.Values.Cast<Token>();
        }
    }
}
