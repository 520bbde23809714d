namespace Norvedex.UAS.DataComponent.Redis.Store
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using StackExchange.Redis.Extensions.Core;
    using StackExchange.Redis.Extensions.Newtonsoft;
    using DataComponent.Entities;
    using DataComponent.Interfaces;

    /// <inheritdoc  />
    /// /// <summary>
    /// Defines the <see cref="RedisIdentityProviderDataComponent" />.
    /// </summary>
    public class RedisIdentityProviderDataComponent : IIdentityProviderDataComponent
    {
        #region Fields

        /// <summary>
        /// The _serializer.
        /// </summary>
        private readonly NewtonsoftSerializer _serializer = new NewtonsoftSerializer();

        /// <summary>
        /// Defines the _parameters.
        /// </summary>
        private readonly string _parameters;

        /// <summary>
        /// Defines the IdentityProviderSetKey.
        /// </summary>
        private const string IdentityProviderSetKey = "uas:identityproviders";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisIdentityProviderDataComponent"/> class.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisIdentityProviderDataComponent(string parameters)
        {
            // No remove operation exists here, so providers stay stored until overwritten under
            // the same name.
            _parameters = parameters;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The GetSynchrone.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        /// <returns>The <see cref="IdentityProvider"/>.</returns>
        public IdentityProvider Get(string key)
        {
            if (key == null)
            {
                return null;
            }

            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // Providers are keyed by Name in a single hash; an unknown name yields null.
                return cache.HashGet<IdentityProvider>(IdentityProviderSetKey, key);
            }
        }

        /// <summary>
        /// The GetAll.
        /// </summary>
        /// <returns>The <see cref="IEnumerable{IdentityProvider}"/>.</returns>
        public IEnumerable<IdentityProvider> GetAll()
        {
            // Returns every provider in the hash, empty when none are stored.
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
                return cache.HashGetAll<IdentityProvider>(IdentityProviderSetKey).Values;
        }

        /// <summary>
        /// The InsertOrUpdate.
        /// </summary>
        /// <param name="items">The items<see cref="IEnumerable{IdentityProvider}"/>.</param>
        public void InsertOrUpdate(IEnumerable<IdentityProvider> items)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                foreach (IdentityProvider identityProvider in items)
                {
                    // A second provider with the same name replaces the first.
                    cache.HashSet(IdentityProviderSetKey, identityProvider.Name, identityProvider);
                }
            }
        }

        #endregion
    }
}
