/*
 * Holds one log event as a value: its identifier, time, server, application, source class, numeric
 * level and message. RedisLoggingProvider serializes it into Redis.
 */
using System;

namespace Norvedex.WebServiceFactory.Providers.Redis.Logging
{
    public struct LoggingItem
    {
        public Guid Id { get; set; }

        public DateTime EventDate { get; set; }

        public string ServerName { get; set; }

        public string ApplicationName { get; set; }

        public string ClassType { get; set; }

        public int Level { get; set; }

        public string Message { get; set; }
    }
}
