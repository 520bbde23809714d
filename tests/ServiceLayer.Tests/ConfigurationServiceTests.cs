using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using Norvedex.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Models;
using Norvedex.WebServiceFactory.Providers.Cache;
using Norvedex.WebServiceFactory.Providers.Logging;
using Norvedex.WebServiceFactory.Providers.Performance;
using StackExchange.Redis;
using Xunit;
using static ServiceLayer.Tests.TestSupport;
using ConfigurationElement = Norvedex.WebServiceFactory.Models.ConfigurationElement;

namespace ServiceLayer.Tests
{
    /// <summary>The configuration service in file mode (config.json) and the providers it creates.</summary>
    public class ConfigurationServiceTests
    {
        private static ConfigurationService Start(string performance, string logger, string cache, string parameter = null)
        {
            WriteConfigJson(@"{""WebServices"":{
                ""Performance"":{""Type"":""" + performance + @""",""Parameter"":""" + parameter + @""",""Level"":4},
                ""Logger"":{""Type"":""" + logger + @""",""Parameter"":""" + parameter + @""",""Level"":4},
                ""Cache"":{""Type"":""" + cache + @""",""Parameter"":""" + parameter + @"""},
                ""Authentication"":{""AuthenticationServerUrl"":""http://127.0.0.1:8800/uas"",""AllowedAnonymousUrl"":""/swagger""}}}");
            var service = new ConfigurationService(ConfigurationService.ConfigType.File);
            service.Initialize();
            return service;
        }

        private static ConfigurationService StartLog4Net() => Start(typeof(Log4NetEventListenerProvider).FullName,
            typeof(Log4NetLoggingProvider).FullName, typeof(CacheProvider).FullName);

        [Fact]
        public void FileMode_CreatesTheNamedProviders_AndLogsToLog4NetAtTheirLevel()
        {
            var service = StartLog4Net();

            Assert.IsType<Log4NetLoggingProvider>(service.Logger);
            Assert.IsType<Log4NetEventListenerProvider>(service.Telemetry);
            Assert.IsType<CacheProvider>(service.CacheProvider);
            var configuration = PluginContainer.GetService<ConfigurationElement>().WebServicesElement;
            Assert.Equal("ALL", configuration.Name);
            Assert.Equal("http://127.0.0.1:8800/uas", service.GetConfiguration<ConfigurationElement>().WebServicesElement.AuthenticationInformation.AuthenticationServerUrl);

            service.Logger.Debug(GetType(), "below the level");
            service.Logger.Warn(GetType(), "above the level");
            var logged = LoggedMessages("WSFLogger");
            Assert.Contains(logged, m => m.EndsWith("System is started for environment ALL"));
            Assert.Contains(logged, m => m.EndsWith("above the level"));
            Assert.DoesNotContain(logged, m => m.EndsWith("below the level"));
        }

        [Fact]
        public void UnknownProviderType_IsAConfigurationError()
        {
            var error = Assert.Throws<ConfigurationErrorsException>(() => Start(typeof(Log4NetEventListenerProvider).FullName,
                "Norvedex.WebServiceFactory.Providers.Logging.NoSuchProvider", typeof(CacheProvider).FullName));
            Assert.Contains("cannot create any instance of Norvedex.WebServiceFactory.Providers.Logging.NoSuchProvider", error.Message);
        }

        [Fact]
        public void MemoryCache_KeepsValuesForTheirLifetime()
        {
            var cache = StartLog4Net().CacheProvider;

            cache.InsertOrUpdate("kept", "one", TimeSpan.FromMinutes(5));
            cache.InsertOrUpdate("short", "two", TimeSpan.FromMilliseconds(200));
            Thread.Sleep(400);

            Assert.Equal("one", cache.Get("kept"));
            Assert.Null(cache.Get("short"));
            Assert.True(cache.Remove("kept"));
            Assert.Null(cache.Get("kept"));
        }

        [Fact]
        public void Log4NetPerformanceListener_LogsTheFormattedEvent()
        {
            var service = StartLog4Net();

            Deliver(service.Telemetry.InstanceListener, ConfigurationEventSource.Instance, "ProviderIsRegistered", "Provider {0} - {1} is registered", "cache", "memory");

            Assert.Contains("Provider cache - memory is registered", LoggedMessages("EventProviderLogger"));
        }

        [Fact]
        public void RedisCache_StoresItemsInRedisWithTheirLifetime()
        {
            var service = Start(typeof(Log4NetEventListenerProvider).FullName, typeof(Log4NetLoggingProvider).FullName,
                "Norvedex.WebServiceFactory.Providers.Redis.Cache.RedisCacheProvider", Redis);
            var key = Guid.NewGuid().ToString("N");

            service.CacheProvider.InsertOrUpdate(key, "value", TimeSpan.FromMinutes(5));

            Assert.Equal("value", service.CacheProvider.Get(key));
            using (var redis = ConnectionMultiplexer.Connect(Redis))
            {
                var db = redis.GetDatabase();
                Assert.Contains("\"Value\":\"value\"", (string)db.StringGet("Cache." + key));
                Assert.InRange(db.KeyTimeToLive("Cache." + key).Value.TotalMinutes, 4, 5);
                service.CacheProvider.RemoveAll();
                Assert.False(db.KeyExists("Cache." + key));
            }
        }

        [Fact]
        public void RedisLogging_WritesLoggingItemsToRedis()
        {
            var service = Start(typeof(Log4NetEventListenerProvider).FullName,
                "Norvedex.WebServiceFactory.Providers.Redis.Logging.RedisLoggingProvider", typeof(CacheProvider).FullName, Redis);
            var message = "failure " + Guid.NewGuid();

            service.Logger.Error(GetType(), message, "TestEvent");

            using (var redis = ConnectionMultiplexer.Connect(Redis))
            {
                var key = redis.GetServer(redis.GetEndPoints()[0]).Keys(pattern: "LoggingItem:Error:*")
                    .Single(k => ((string)redis.GetDatabase().StringGet(k)).Contains(message));
                Assert.Contains("\"ClassType\":\"" + GetType().FullName + "\"", (string)redis.GetDatabase().StringGet(key));
                redis.GetDatabase().KeyDelete(key);
            }
        }
    }
}
