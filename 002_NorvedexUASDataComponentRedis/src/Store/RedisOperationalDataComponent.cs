namespace Norvedex.UAS.DataComponent.Redis.Store
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Linq;
    using StackExchange.Redis.Extensions.Core;
    using StackExchange.Redis.Extensions.Newtonsoft;
    using DataComponent.Interfaces;
    using DataComponent.Entities;
    using System;

    /// <inheritdoc cref="IOperationalDataComponent" />
    /// /// <summary>
    /// Defines the <see cref="RedisOperationalDataComponent" />.
    /// </summary>
    public class RedisOperationalDataComponent : IOperationalDataComponent
    {
        #region Fields

        /// <summary>
        /// Defines the _tokenOperationalStore.
        /// </summary>
        private readonly RedisTokenOperationalStore _tokenOperationalStore;

        /// <summary>
        /// Defines the _consentOperationalStore.
        /// </summary>
        private readonly RedisConsentOperationalStore _consentOperationalStore;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisOperationalDataComponent"/> class.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisOperationalDataComponent(string parameters)
        {
            // Both stores share one connection string but open their own cache clients per call.
            _tokenOperationalStore = new RedisTokenOperationalStore(parameters);
            _consentOperationalStore = new RedisConsentOperationalStore(parameters);
        }

        #endregion

        #region IOperationalDataComponent members

        /// <inheritdoc />
        /// <summary>
        /// The GetTokenAsync.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        /// <param name="tokenType">The tokenType<see cref="TokenType"/>.</param>
        /// <returns>The <see cref="Task{DataComponent.Entities.Token}"/>.</returns>
        public async Task<Entities.Token> GetTokenAsync(string key, TokenType tokenType)
        {
            // The token type is not used; tokens of every type share one key space and are looked
            // up by key alone.
            return await Task.Run(() => _tokenOperationalStore.Get(key));
        }

        /// <inheritdoc />
        /// <summary>
        /// The RemoveTokenAsync.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task RemoveTokenAsync(string key)
        {
            await Task.Run(() => _tokenOperationalStore.Remove(key));
        }

        /// <inheritdoc />
        /// <summary>
        /// The GetAllTokenBySubject.
        /// </summary>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{IEnumerable{DataComponent.Entities.Token}}"/>.</returns>
        public async Task<IEnumerable<Entities.Token>> GetAllTokenBySubject(string subject)
        {
            return await Task.Run(() => _tokenOperationalStore.GetAll(subject));
        }

        /// <inheritdoc />
        /// <summary>
        /// The RemoveTokenRange.
        /// </summary>
        /// <param name="tokens">The tokens<see cref="IEnumerable{DataComponent.Entities.Token}"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task RemoveTokenRange(IEnumerable<Entities.Token> tokens)
        {
            // Removals run concurrently, one pool task per token; an empty sequence completes at
            // once.
            await Task.WhenAll(tokens.Select(token => RemoveTokenAsync(token.Key)));
        }

        /// <inheritdoc />
        /// <summary>
        /// The AddToken.
        /// </summary>
        /// <param name="token">The token<see cref="Entities.Token"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task AddToken(Entities.Token token)
        {
            // Adding and updating are the same overwrite; a token already past its expiry is
            // silently not stored.
            await Task.Run(() => _tokenOperationalStore.InsertOrUpdate(token));
        }

        /// <inheritdoc />
        /// <summary>
        /// The UpdateToken.
        /// </summary>
        /// <param name="token">The token<see cref="Entities.Token"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task UpdateToken(Entities.Token token)
        {
            await Task.Run(() => _tokenOperationalStore.InsertOrUpdate(token));
        }

        /// <inheritdoc />
        /// <summary>
        /// The ClearTokensOlder.
        /// </summary>
        /// <param name="utcNow">The utcNow<see cref="DateTimeOffset"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task ClearTokensOlder(DateTimeOffset utcNow)
        {
            // Nothing is cleared here; expired tokens leave the cache through the expiry set when
            // they were stored.
            await Task.FromResult(0);
        }

        #endregion

        #region IOperationalCoreStore members

        /// <inheritdoc />
        /// <summary>
        /// The FindConsent.
        /// </summary>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <param name="client">The client<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{DataComponent.Entities.Consent}"/>.</returns>
        public async Task<Entities.Consent> FindConsent(string subject, string client)
        {
            // The store takes client first and subject second, the reverse of this method's
            // parameters.
            return await Task.Run(() => _consentOperationalStore.Get(client, subject));
        }

        /// <inheritdoc />
        /// <summary>
        /// The AddConsents.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Consent"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task AddConsents(Entities.Consent item)
        {
            await Task.Run(() => _consentOperationalStore.InsertOrUpdate(item));
        }

        /// <inheritdoc />
        /// <summary>
        /// The RemoveConsents.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Consent"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task RemoveConsents(Entities.Consent item)
        {
            await Task.Run(() => _consentOperationalStore.Remove(item));
        }

        /// <inheritdoc />
        /// <summary>
        /// The UpdateConsent.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Consent"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task UpdateConsent(Entities.Consent item)
        {
            await Task.Run(() => _consentOperationalStore.InsertOrUpdate(item));
        }

        /// <inheritdoc />
        /// <summary>
        /// The FindAllConsentBySubject.
        /// </summary>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{IEnumerable{DataComponent.Entities.Consent}}"/>.</returns>
        public async Task<IEnumerable<Entities.Consent>> FindAllConsentBySubject(string subject)
        {
            return await Task.Run(() => _consentOperationalStore.GetAll(subject));
        }
        #endregion
    }

    /// <summary>
    /// Defines the <see cref="RedisTokenOperationalStore" />.
    /// </summary>
    public class RedisTokenOperationalStore
    {
        #region Fields

        /// <summary>
        /// The _serializer.
        /// </summary>
        private readonly NewtonsoftSerializer _serializer = new NewtonsoftSerializer();

        /// <summary>
        /// The _parameters.
        /// </summary>
        private readonly string _parameters;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisTokenOperationalStore"/> class.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisTokenOperationalStore(string parameters)
        {
            _parameters = parameters;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The BuildSubjectKey.
        /// </summary>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildSubjectKey(string subject)
        {
            // Lowercased, so subjects differing only in letter case share one index set.
            return $@"uas:token-subject:{subject}".ToLowerInvariant();
        }

        /// <summary>
        /// The BuildKey.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Token"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildKey(Entities.Token item)
        {
            return BuildKey(item.Key);
        }

        /// <summary>
        /// The BuildKey.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildKey(string key)
        {
            // Lowercased as well, so token keys that differ only by case map to the same entry.
            return $@"uas:Token:{key}".ToLowerInvariant();
        }


        /// <summary>
        /// The Remove.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        public void Remove(string key)
        {
            // The token must be read before deleting it, because its subject id is needed to find
            // the index set.
            if (key == null) throw new ArgumentNullException(nameof(key));

            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                Entities.Token token = cache.Get<Entities.Token>(BuildKey(key));

                if (token != null)
                {
                    cache.Remove(BuildKey(key));
                    // The index set stores the key as given, not lowercased, so the same spelling
                    // must be used to remove it.
                    cache.SetRemove(BuildSubjectKey(token.SubjectId), key);
                }
            }
        }

        /// <summary>
        /// The InsertOrUpdate.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Token"/>.</param>
        public void InsertOrUpdate(Entities.Token item)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // Only tokens expiring in the future are written, since a zero or negative expiry
                // could not be set.
                if (item.Expiry.ToUniversalTime() > DateTimeOffset.UtcNow)
                {
                    TimeSpan deltaSpan = item.Expiry.ToUniversalTime() - DateTimeOffset.UtcNow;

                    // Drops the sub-second part; for example 2 h 5 min 30.8 s left gives 2 h 5 min
                    // 30 s, so a token with under a second left is stored with a zero expiry.
                    TimeSpan expireSpan = new TimeSpan(deltaSpan.Days, deltaSpan.Hours, deltaSpan.Minutes, deltaSpan.Seconds);

                    cache.Add(BuildKey(item), item, expireSpan);
                    // The subject index set has no expiry, so it can still hold keys whose tokens
                    // have already expired.
                    cache.SetAdd(BuildSubjectKey(item.SubjectId), item.Key);
                }
            }
        }

        /// <summary>
        /// The Get.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        /// <returns>The <see cref="Entities.Token"/>.</returns>
        public Entities.Token Get(string key)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                return cache.Get<Entities.Token>(BuildKey(key));
            }
        }

        /// <summary>
        /// The GetAll.
        /// </summary>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <returns>The <see cref="IEnumerable{Entities.Token}"/>.</returns>
        public IEnumerable<Entities.Token> GetAll(string subject)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                IEnumerable<string> allByKeys = cache.SetMember(BuildSubjectKey(subject));

                // Keys left in the set after their token expired come back with no value, so those
                // entries are left out of the result.
                return cache.GetAll<Entities.Token>(allByKeys.Select(key => BuildKey(key))).Values
                    .Where(token => token != null).ToList();
            }
        }
        #endregion
    }

    /// <summary>
    /// Defines the <see cref="RedisConsentOperationalStore" />.
    /// </summary>
    public class RedisConsentOperationalStore
    {
        #region Fields

        /// <summary>
        /// The _serializer.
        /// </summary>
        private readonly NewtonsoftSerializer _serializer = new NewtonsoftSerializer();
        /// <summary>
        /// The _parameters.
        /// </summary>
        private readonly string _parameters;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisConsentOperationalStore"/> class.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisConsentOperationalStore(string parameters)
        {
            _parameters = parameters;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The BuildKey.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Consent"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildKey(Entities.Consent item)
        {
            // One hash per subject; each field inside it is a client id holding that subject's
            // consent.
            return BuildKey(item.Subject);
        }

        /// <summary>
        /// The BuildKey.
        /// </summary>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildKey(string subject)
        {
            return $@"uas:Consent:{subject}".ToLowerInvariant();
        }

       
        /// <summary>
        /// The InsertOrUpdate.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Consent"/>.</param>
        public void InsertOrUpdate(Entities.Consent item)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // A later consent for the same subject and client replaces the earlier one.
                cache.HashSet(BuildKey(item), item.ClientId, item);
            }
        }

        /// <summary>
        /// The Remove.
        /// </summary>
        /// <param name="item">The item<see cref="Entities.Consent"/>.</param>
        public void Remove(Entities.Consent item)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                cache.HashDelete(BuildKey(item), item.ClientId);
            }
        }

        /// <summary>
        /// The Get.
        /// </summary>
        /// <param name="clientId">The clientId<see cref="string"/>.</param>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <returns>The <see cref="Entities.Consent"/>.</returns>
        public Entities.Consent Get(string clientId, string subject)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                return cache.HashGet<Entities.Consent>(BuildKey(subject), clientId);
            }
        }

        /// <summary>
        /// The GetAll.
        /// </summary>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <returns>The <see cref="IEnumerable{Entities.Consent}"/>.</returns>
        public IEnumerable<Entities.Consent> GetAll(string subject)
        {
            // A null subject returns an empty list without contacting the cache.
            if (subject == null)
            {
                return Enumerable.Empty<Entities.Consent>();
            }

            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                return cache.HashGetAll<Entities.Consent>(BuildKey(subject)).Values;
            }
        }
        #endregion
    }
}
