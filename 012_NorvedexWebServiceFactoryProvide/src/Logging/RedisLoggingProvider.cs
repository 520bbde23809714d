/*
 * Writes log events to Redis as serialized LoggingItem records, one key per event, and opens and
 * disposes a client for each write.
 */
using System;
using Norvedex.WebServiceFactory.Models;
using Norvedex.WebServiceFactory.Providers.Logging;
using StackExchange.Redis.Extensions.Core;
using StackExchange.Redis.Extensions.Newtonsoft;

namespace Norvedex.WebServiceFactory.Providers.Redis.Logging
{
    public class RedisLoggingProvider : LoggingProvider
    {
        internal static Func<string, ICacheClient> CreateRedisClient { get; set; } = parameters =>
            new StackExchangeRedisCacheClient(new NewtonsoftSerializer(), parameters);

        protected override void InnerLogHandle(Type classType, string message, EventLevel level)
        {
            // Events whose level is greater than the provider's configured Level are dropped
            // before any client is created.
            if (level > Level)
            {
                return;
            }

            var eventItem = new LoggingItem
            {
                ServerName = Environment.MachineName,
                ApplicationName = AppDomain.CurrentDomain.FriendlyName,
                ClassType = classType.FullName,
                EventDate = DateTime.Now,
                Level = (int)level,
                Message = message,
                Id = Guid.NewGuid()
            };

            using (var client = CreateRedisClient(Parameters))
            {
                // The key combines the level's name with a fresh Guid, in the form
                // "LoggingItem:<level>:<guid>", so entries do not overwrite each other and can be
                // searched by level prefix.
                client.Add($"LoggingItem:{level.ToString()}:{eventItem.Id}", eventItem);
            }
        }
    }
}
