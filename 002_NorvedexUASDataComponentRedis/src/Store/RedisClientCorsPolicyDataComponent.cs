namespace Norvedex.UAS.DataComponent.Redis.Store
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using StackExchange.Redis.Extensions.Core;
    using StackExchange.Redis.Extensions.Newtonsoft;
    using DataComponent.Entities;
    using DataComponent.Interfaces;

    /// <inheritdoc cref="ICorsPolicyDataComponent" />
    /// /// <summary>
    /// Defines the <see cref="RedisClientCorsPolicyDataComponent" />.
    /// </summary>
    public class RedisClientCorsPolicyDataComponent : ICorsPolicyDataComponent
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

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisClientCorsPolicyDataComponent"/> class.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisClientCorsPolicyDataComponent(string parameters)
        {
            _parameters = parameters;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The BuildKey.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildKey()
        {
            // Every origin across all clients shares this one hash, so an origin maps to just one
            // entry.
            return $@"uas:cors";
        }

       

        /// <summary>
        /// The InsertOrUpdate.
        /// </summary>
        /// <param name="items">The items<see cref="IEnumerable{ClientCorsOrigin}"/>.</param>
        public void InsertOrUpdate(IEnumerable<ClientCorsOrigin> items)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // Items with a null origin are skipped since the origin is the hash field name.
                foreach (ClientCorsOrigin item in items.Where(x => x.Origin != null))
                {
                    // An origin already present is overwritten by the later item, even if it
                    // belongs to another client.
                    cache.HashSet(BuildKey(), item.Origin, item);
                }
            }
        }

        /// <summary>
        /// The Get.
        /// </summary>
        /// <param name="origin">The origin<see cref="string"/>.</param>
        /// <returns>The <see cref="ClientCorsOrigin"/>.</returns>
        public ClientCorsOrigin Get(string origin)
        {
            // A null origin returns null without touching the cache.
            if (origin == null)
            {
                return null;
            }

            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                return cache.HashGet<ClientCorsOrigin>(BuildKey(), origin);
            }
        }


        #endregion
    }
}
