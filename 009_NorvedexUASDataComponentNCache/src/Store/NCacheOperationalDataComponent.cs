/*
 * Presents the token store and the consent store as one asynchronous operational data component.
 * Both stores are created from the same cache parameter string. Each async method hands the
 * matching synchronous store call to Task.Run and awaits it, so cache access runs on a thread-pool
 * thread. Tokens are addressed by their Key, and consents by subject and client.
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

namespace Norvedex.UAS.DataComponent.NCache.Store
{
    public class NCacheOperationalDataComponent : IOperationalDataComponent
    {
        private readonly NCacheTokenOperationalStore _tokenOperationalStore;
        private readonly NCacheConsentOperationalStore _consentOperationalStore;
        /// <summary>
        /// Each store opens its own cache handle from the same parameters.
        /// </summary>
        public NCacheOperationalDataComponent(string parameters)
        {
            _tokenOperationalStore = new NCacheTokenOperationalStore(parameters);
            _consentOperationalStore = new NCacheConsentOperationalStore(parameters);
        }

        /// <summary>
        /// Only the key selects the token, because the token type is not part of the cache key.
        /// </summary>
        public async Task<Token> GetTokenAsync(string key, TokenType tokenType)
        {
            return await Task.Run(
                () =>
                {
                    return this._tokenOperationalStore.Get(key);
                });
        }
        /// <summary>
        /// The store throws ArgumentNullException for a null key, and the awaited task rethrows it.
        /// The store does nothing if the key is absent.
        /// </summary>
        public async Task RemoveTokenAsync(string key)
        {
            await Task.Run(
                () =>
                {
                    this._tokenOperationalStore.Remove(key);
                });
        }

        /// <summary>
        /// When the store's tag query returns null, this method returns null as well.
        /// </summary>
        public async Task<IEnumerable<Token>> GetAllTokenBySubject(string subject)
        {
            return await Task.Run(
                () =>
                {
                    return this._tokenOperationalStore.GetAll(subject);
                });
        }

        public async Task RemoveTokenRange(IEnumerable<Token> tokens)
        {
            // One removal task starts per token, and the combined task completes when all of them
            // finish. Any failed removal faults the combined task.
            await Task.WhenAll(tokens.Select(
                token =>
                {
                    return this.RemoveTokenAsync(token.Key);
                }));
        }

        /// <summary>
        /// Add and update both call the same insert. That insert ignores a null token and skips any
        /// token whose expiry has already passed.
        /// </summary>
        public async Task AddToken(Token token)
        {
            await Task.Run(
                () =>
                {
                    this._tokenOperationalStore.InsertOrUpdate(token);
                });
        }

        public async Task UpdateToken(Token token)
        {
            await Task.Run(
                () =>
                {
                    this._tokenOperationalStore.InsertOrUpdate(token);
                });
        }

        public async Task ClearTokensOlder(DateTimeOffset utcNow)
        {
            await Task.FromResult(0);
        }

        public async Task<Consent> FindConsent(string subject, string client)
        {
            return await Task.Run(
                () =>
                {
                    // The arguments are passed in the store's client-first order.
                    return _consentOperationalStore.Get(client, subject);
                });
        }

        /// <summary>
        /// Adding and updating both replace any consent already stored for the same subject and
        /// client.
        /// </summary>
        public async Task AddConsents(Consent item)
        {
            await Task.Run(
                () =>
                {
                    _consentOperationalStore.InsertOrUpdate(item);
                });
        }

        public async Task RemoveConsents(Consent item)
        {
            await Task.Run(
                () =>
                {
                    _consentOperationalStore.Remove(item);
                });
        }

        public async Task UpdateConsent(Consent item)
        {
            await Task.Run(
               () =>
               {
                   _consentOperationalStore.InsertOrUpdate(item);
               });
        }

        public async Task<IEnumerable<Consent>> FindAllConsentBySubject(string subject)
        {
            return await Task.Run(
                () =>
                {
                    return _consentOperationalStore.GetAll(subject);
                });
        }
    }
}
