/*
 * Stores user consent records in NCache, one per subject and client pair. Each record is tagged
 * with its subject and with the shared consent key. The subject tag lets GetAll fetch all of a
 * subject's consents in one tag query.
 */
using Norvedex.UAS.DataComponent.Entities;
using System.Collections.Generic;
using System.Linq;
using Alachisoft.NCache.Web.Caching;
using Alachisoft.NCache.Runtime.Caching;

namespace Norvedex.UAS.DataComponent.NCache.Store
{
    public class NCacheConsentOperationalStore
    {
        private readonly Cache _cache;
        private const string ConsentKey = "Uas:Consent";

        public NCacheConsentOperationalStore(string parameters)
        {
            _cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(parameters);
        }
        string BuildKey(Consent item)
        {
            return BuildKey(item.Subject, item.ClientId);
        }
        string BuildKey(string subject, string clientId)
        {
            // Subject "Alice" and client "Web" give "uas:consent:alice:web", and lowercasing makes
            // lookups ignore case.
            return string.Concat("Uas:Consent:", subject, ":", clientId).ToLowerInvariant();
        }

        public void InsertOrUpdate(Consent item)
        {
            Tag[] tags =
            {
                new Tag(item.Subject),
                new Tag(ConsentKey)
            };
            _cache.Insert(BuildKey(item), item, tags);
        }

        public void Remove(Consent item)
        {
            if (_cache.Contains(BuildKey(item)))
            {
                _cache.Remove(BuildKey(item));
            }
        }

        /// <summary>
        /// The arguments arrive client first but are passed to BuildKey subject first, which
        /// matches the key that insert builds.
        /// </summary>
        public Consent Get(string clientId, string subject)
        {
            return _cache.Get(BuildKey(subject, clientId)) as Consent;
        }

        public IEnumerable<Consent> GetAll(string subject)
        {
            // The tag is the subject exactly as given, not lowercased, so its casing must match
            // the casing used at insert.
            var items = _cache.GetByTag(new Tag(subject));

            // A null result from the tag query is passed on as null, not as an empty sequence.
            if (items == null)
            {
                return null;
            }

            return items.Values.Cast<Consent>();
        }
    }
}
