/*
 * Serves tokens and consents from two process-wide MemoryCache stores behind an async facade that
 * runs each synchronous store call through Task.Run. Each token is kept under its own key, and a
 * per-subject set of token keys lets all of a subject's tokens be listed. Consents are kept as one
 * dictionary per subject, keyed by client id. A lock in each store guards the read-modify-write of
 * these shared collections, so concurrent updates to one subject's collection do not lose each
 * other's changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.InMemory.Store
{
    public class InMemoryOperationalDataComponent : IOperationalDataComponent
    {
        private readonly InMemoryTokenDataComponent _tokenDataComponent;
        private readonly InMemoryConsentDataComponent _consentDataComponent;

        /// <summary>
        /// Each facade gets its own component objects, but their caches are static, so all facades
        /// share the stored tokens and consents.
        /// </summary>
        public InMemoryOperationalDataComponent()
        {
            _tokenDataComponent = new InMemoryTokenDataComponent();
            _consentDataComponent = new InMemoryConsentDataComponent();
        }

        /// <summary>
        /// The lookup goes by key alone; tokenType plays no part in it.
        /// </summary>
        public async Task<Token?> GetTokenAsync(string key, TokenType tokenType)
        {
            return await Task.Run(() => _tokenDataComponent.Get(key.ToLowerInvariant()));
        }

        public async Task RemoveTokenAsync(string key)
        {
            await Task.Run(() => _tokenDataComponent.Remove(key.ToLowerInvariant()));
        }

        public async Task<IEnumerable<Token>> GetAllTokenBySubject(string subject)
        {
            return await Task.Run(() => _tokenDataComponent.GetAll(subject));
        }

        /// <summary>
        /// Starts one removal per token and completes when all of them have finished. An empty
        /// sequence completes at once.
        /// </summary>
        public async Task RemoveTokenRange(IEnumerable<Token> tokens)
        {
            await Task.WhenAll(tokens.Select(token => RemoveTokenAsync(token.Key)));
        }

        /// <summary>
        /// AddToken and UpdateToken both go through InsertOrUpdate, so adding a token whose key
        /// already exists overwrites the stored token.
        /// </summary>
        public async Task AddToken(Token token)
        {
            await Task.Run(() => _tokenDataComponent.InsertOrUpdate(token));
        }

        public async Task UpdateToken(Token token)
        {
            await Task.Run(() => _tokenDataComponent.InsertOrUpdate(token));
        }

        public async Task ClearTokensOlder(DateTimeOffset utcNow)
        {
            await Task.FromResult(0);
        }

        /// <summary>
        /// The consent store's Get takes the client first, so the two arguments swap places here.
        /// </summary>
        public async Task<Consent?> FindConsent(string subject, string client)
        {
            return await Task.Run(() => _consentDataComponent.Get(client, subject));
        }

        public async Task AddConsents(Consent item)
        {
            await Task.Run(() => _consentDataComponent.InsertOrUpdate(item));
        }

        public async Task RemoveConsents(Consent item)
        {
            await Task.Run(() => _consentDataComponent.Remove(item));
        }

        public async Task UpdateConsent(Consent item)
        {
            await Task.Run(() => _consentDataComponent.InsertOrUpdate(item));
        }

        public async Task<IEnumerable<Consent>> FindAllConsentBySubject(string subject)
        {
            return await Task.Run(() => _consentDataComponent.GetAll(subject));
        }
    }

    internal class InMemoryTokenDataComponent
    {
        /// <summary>
        /// Holds both the token entries and the per-subject key sets. Their different prefixes keep
        /// the two kinds of key apart.
        /// </summary>
        private static readonly MemoryCache Cache = new MemoryCache(Guid.NewGuid().ToString());
        /// <summary>
        /// Guards the subject key sets, which are plain HashSets that are changed in place.
        /// </summary>
        private static readonly object SyncRoot = new object();

        private string BuildKey(Token item) => BuildKey(item.Key);

        /// <summary>
        /// For example, key "AbC" becomes "uas:token:abc", so keys match in any case.
        /// </summary>
        private string BuildKey(string key) => ("Uas:Token:" + key).ToLowerInvariant();

        /// <summary>
        /// For example, subject "Sub1" becomes "uas:token-subject:sub1".
        /// </summary>
        private string BuildSubjectKey(string subject) => ("Uas:token-subject:" + subject.ToLowerInvariant()).ToLowerInvariant();

        /// <summary>
        /// Only the token entry is dropped. Its key stays in the subject's set, and GetAll skips
        /// keys whose token is gone.
        /// </summary>
        public void Remove(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            Cache.Remove(BuildKey(key));
        }

        /// <summary>
        /// The token is written first, then its key is added to the subject's set. The
        /// read-modify-write of the set is done under a lock.
        /// </summary>
        public void InsertOrUpdate(Token item)
        {
            Cache[BuildKey(item)] = item;
            lock (SyncRoot)
            {
                // The stored set is fetched, changed in place and then written back. The write
                // also creates the entry for a subject's first token.
                var subjectTokens = Cache[BuildSubjectKey(item.SubjectId)] as HashSet<string>;
                if (subjectTokens == null)
                {
                    subjectTokens = new HashSet<string>();
                }

                // A HashSet ignores a key that is already present, so updating a token adds no
                // duplicate.
                subjectTokens.Add(item.Key);
                Cache[BuildSubjectKey(item.SubjectId)] = subjectTokens;
            }
        }

        /// <summary>
        /// Read without the lock; returns null when the key is absent.
        /// </summary>
        public Token? Get(string key)
        {
            return Cache[BuildKey(key)] as Token;
        }

        /// <summary>
        /// Builds a new list under the lock, so the caller never enumerates the shared set. An
        /// unknown subject gives an empty list.
        /// </summary>
        public IEnumerable<Token> GetAll(string subject)
        {
            var items = new List<Token>();
            lock (SyncRoot)
            {
                var keys = Cache[BuildSubjectKey(subject)] as HashSet<string>;
                if (keys != null)
                {
                    foreach (var key in keys)
                    {
                        // The set holds raw keys; BuildKey adds the prefix and lowercases each one
                        // to find the token entry.
                        var item = BuildKey(key);
                        if (Cache[item] is Token token)
                        {
                            items.Add(token);
                        }
                    }
                }
            }

            return items;
        }
    }

    internal class InMemoryConsentDataComponent
    {
        /// <summary>
        /// Maps a lowercased subject key to that subject's consents by client id. It is static, so
        /// every instance shares it.
        /// </summary>
        private static readonly MemoryCache Cache = new MemoryCache(Guid.NewGuid().ToString());
        private static readonly object SyncRoot = new object();

        private string BuildKey(Consent item) => BuildKey(item.Subject);

        /// <summary>
        /// For example, subject "Sub1" becomes "uas:consent:sub1".
        /// </summary>
        private string BuildKey(string subject) => ("Uas:Consent:" + subject).ToLowerInvariant();

        public void InsertOrUpdate(Consent item)
        {
            lock (SyncRoot)
            {
                var consents = Cache[BuildKey(item)] as Dictionary<string, Consent> ?? new Dictionary<string, Consent>();
                // Client ids are compared with the default dictionary comparer, which is
                // case-sensitive. A second consent for the same client replaces the first.
                consents[item.ClientId] = item;
                Cache[BuildKey(item)] = consents;
            }
        }

        public void Remove(Consent item)
        {
            lock (SyncRoot)
            {
                var consents = Cache[BuildKey(item)] as Dictionary<string, Consent>;
                // When no dictionary is stored, an empty one is created, so the subject has an
                // entry after Remove.
                if (consents == null)
                {
                    consents = new Dictionary<string, Consent>();
                }

                consents.Remove(item.ClientId);
                Cache[BuildKey(item)] = consents;
            }
        }

        public Consent? Get(string clientId, string subject)
        {
            lock (SyncRoot)
            {
                var consents = Cache[BuildKey(subject)] as Dictionary<string, Consent>;
                // Returns null when the subject has no consents, or none for this client.
                return consents != null && consents.TryGetValue(clientId, out var consent) ? consent : null;
            }
        }

        public IEnumerable<Consent> GetAll(string subject)
        {
            // A null subject gives an empty sequence without touching the cache.
            if (subject == null)
            {
                return Enumerable.Empty<Consent>();
            }

            lock (SyncRoot)
            {
                var item = Cache[BuildKey(subject)] as Dictionary<string, Consent>;
                // Returns a copy of the values, so later changes to this subject's consents do not
                // show through it.
                var result = item?.Values.ToList();
                return result ?? Enumerable.Empty<Consent>();
            }
        }
    }
}
