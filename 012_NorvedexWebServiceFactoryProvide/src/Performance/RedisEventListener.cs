/*
 * Stores each received performance EventData in Redis under a key built from its ActivityId. It
 * uses a new client per event, built from the connection parameters given at construction.
 */
using StackExchange.Redis.Extensions.Core;
using StackExchange.Redis.Extensions.Newtonsoft;
using System;

using Norvedex.WebServiceFactory.Providers.Performance;

namespace Norvedex.WebServiceFactory.Providers.Redis.Performance
{
    internal class RedisEventListener : JalririoEventListener
    {
        readonly string _parameters;

        internal static Func<string, ICacheClient> CreateRedisClient { get; set; } = parameters => 
            new StackExchangeRedisCacheClient(new NewtonsoftSerializer(), parameters);

        /// <summary>
        /// A null parameter string is refused here, so event handling always has a value to pass to
        /// the client factory.
        /// </summary>
        public RedisEventListener(string parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            _parameters = parameters;
        }

        protected override void InnerEventHandle(EventData eventData)
        {
            using (var client = CreateRedisClient(_parameters))
            {
                // The key depends only on ActivityId, so events that share one are stored under
                // the same key.
                client.Add($"Event:{eventData.ActivityId}", eventData);
            }
        }
    }
}
