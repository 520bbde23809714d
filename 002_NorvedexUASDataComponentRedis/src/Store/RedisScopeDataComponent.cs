namespace Norvedex.UAS.DataComponent.Redis.Store
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;
    using StackExchange.Redis.Extensions.Core;
    using StackExchange.Redis.Extensions.Newtonsoft;
    using DataComponent.Entities;
    using DataComponent.Interfaces;

    /// <inheritdoc cref="IScopeDataComponent" />
    /// /// <summary>
    /// Defines the <see cref="RedisScopeDataComponent" />.
    /// </summary>
    public class RedisScopeDataComponent : IScopeDataComponent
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

        /// <summary>
        /// Defines the ScopeSetKey.
        /// </summary>
        private const string ScopeSetKey = "uas:scopes";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisScopeDataComponent"/> class.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisScopeDataComponent(string parameters)
        {
            _parameters = parameters;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The GetSynchrone.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        /// <returns>The <see cref="Scope"/>.</returns>
        public Scope Get(string key)
        {
            // A null key returns null without contacting the cache.
            if (key == null)
            {
                return null;
            }

            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                return cache.HashGet<Scope>(ScopeSetKey, key);
            }
        }

        /// <summary>
        /// The InsertOrUpdate.
        /// </summary>
        /// <param name="item">The item<see cref="Scope"/>.</param>
        public void InsertOrUpdate(Scope item)
        {
            InsertOrUpdate(new[]{item}) ;
        }

        /// <summary>
        /// The InsertOrUpdate.
        /// </summary>
        /// <param name="items">The items<see cref="IEnumerable{Scope}"/>.</param>
        public void InsertOrUpdate(IEnumerable<Scope> items)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                foreach (Scope item in items)
                {
                    // Scopes are stored by Name; repeating a name overwrites the earlier scope.
                    cache.HashSet(ScopeSetKey, item.Name, item);
                }
            }
        }

        /// <summary>
        /// The Remove.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool Remove(string key)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // Returns false when no scope with that name was stored.
                return cache.HashDelete(ScopeSetKey, key);
            }
        }
        #endregion

        #region IScopeDataComponent members

        /// <summary>
        /// The FindScopesAsync.
        /// </summary>
        /// <param name="scopeNames">The scopeNames<see cref="IEnumerable{string}"/>.</param>
        /// <returns>The <see cref="Task{IEnumerable{Scope}}"/>.</returns>
        public async Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames)
        {
            using (StackExchangeRedisCacheClient client = new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // The client is awaited inside the using block, so it is disposed only after the
                // lookup completes.
                return (await Task.Run(() => client.HashGet<Scope>(ScopeSetKey, scopeNames))).Values;
            }
        }

        /// <summary>
        /// The GetScopesAsync.
        /// </summary>
        /// <param name="publicOnly">The publicOnly<see cref="bool"/>.</param>
        /// <returns>The <see cref="Task{IEnumerable{Scope}}"/>.</returns>
        public async Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly)
        {
            using (StackExchangeRedisCacheClient client = new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // publicOnly is not applied; every stored scope is returned.
                return (await Task.Run(() => client.HashGetAll<Scope>(ScopeSetKey))).Values;
            }
        }
        #endregion
    }
}
