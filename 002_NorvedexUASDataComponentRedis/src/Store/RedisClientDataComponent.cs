/*
 * Keeps clients as serialized fields of one Redis hash, keyed by client id. Each operation opens a
 * new cache client with the shared serializer and connection parameters and disposes it at the
 * end, so no connection state carries over between calls. The batch InsertOrUpdate is the one
 * write path, and the single-item overload and FindClient wrap the synchronous methods.
 */
namespace Norvedex.UAS.DataComponent.Redis.Store
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;
    using StackExchange.Redis.Extensions.Core;
    using StackExchange.Redis.Extensions.Newtonsoft;
    using DataComponent.Entities;
    using DataComponent.Interfaces;

    /// <inheritdoc cref="IClientDataComponent" />
    /// /// <summary>
    /// Defines the <see cref="RedisClientDataComponent" />.
    /// </summary>
    public class RedisClientDataComponent : IClientDataComponent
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
        /// Defines the ClientsSetKey.
        /// </summary>
        private const string ClientsSetKey = "uas:clients";
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisClientDataComponent"/> class.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisClientDataComponent(string parameters)
        {
            _parameters = parameters;
        }
        #endregion

        #region IClientDataComponent members
        public Client Get(string key)
        {
            // A null id returns null without opening a connection.
            if (key == null)
            {
                return null;
            }

            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                return cache.HashGet<Client>(ClientsSetKey, key);
            }
        }

        public void InsertOrUpdate(Client item)
        {
            // Wrapping the item in a one-element array lets single and batch writes share one code
            // path and one connection.
            InsertOrUpdate(new[] {item});
        }

        public void InsertOrUpdate(IEnumerable<Client> items)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // An empty sequence opens a connection but writes nothing.
                foreach (Client item in items)
                {
                    // Writing uses ClientId as the field name, which is the same key Get and
                    // Remove look up. A second write with the same id overwrites the earlier one.
                    cache.HashSet(ClientsSetKey, item.ClientId, item);
                }
            }
        }

        public bool Remove(string key)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // Returns the result of the hash delete for the given client id.
                return cache.HashDelete(ClientsSetKey, key);
            }
        }

        /// <summary>
        /// The FindClient.
        /// </summary>
        /// <param name="clientId">The clientId<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{Client}"/>.</returns>
        public async Task<Client> FindClient(string clientId)
        {
            // Runs the synchronous Get on a thread-pool thread so callers can await the lookup. A
            // null id still yields null.
            return await Task.Run(() => Get(clientId));
        }
        #endregion
    }
}
