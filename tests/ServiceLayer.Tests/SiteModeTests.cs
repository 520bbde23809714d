using System;
using System.Collections.Generic;
using System.Configuration;
using Norvedex.Bridge;
using Norvedex.Bridge.Core;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.Configuration;
using Norvedex.Tests;
using Norvedex.UAS.Client;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Providers.Logging;
using Norvedex.WebServiceFactory.Providers.Performance;
using StackExchange.Redis;
using Xunit;
using static ServiceLayer.Tests.TestSupport;
using ConfigurationElement = Norvedex.WebServiceFactory.Models.ConfigurationElement;
using EventLevel = Norvedex.WebServiceFactory.Models.EventLevel;

namespace ServiceLayer.Tests
{
    /// <summary>The configuration service and listeners that need the site provider, and the macro bridge.</summary>
    [Collection("core")]
    public class SiteModeTests
    {
        public SiteModeTests()
        {
            // As the API host registers them outside standalone mode.
            PluginContainer.RegisterService<IConfigurationBridge>(new ConfigurationBridge());
            PluginContainer.RegisterService<IMessageBridge>(new MessageBridge());
        }

        private static ConfigurationService StartFromSite()
        {
            var service = new ConfigurationService();
            service.Initialize();
            return service;
        }

        [Fact]
        public void SiteMode_LoadsTheSiteConfigurationThroughTheBridge()
        {
            var service = StartFromSite();

            var configuration = PluginContainer.GetService<ConfigurationElement>().WebServicesElement;
            Assert.Equal("http://127.0.0.1:8794/uas", configuration.AuthenticationInformation.AuthenticationServerUrl);
            Assert.Equal(EventLevel.Debug, configuration.LoggerInformation.Level);
            Assert.IsType<Log4NetLoggingProvider>(service.Logger);
            Assert.Equal(EventLevel.Debug, service.Logger.Level);
            Assert.IsType<EventListenerProvider>(service.Telemetry);
        }

        [Fact]
        public void BridgeListener_ForwardsEventsAsSupervisionEvents()
        {
            var listener = StartFromSite().Telemetry.InstanceListener;
            var before = TestSupport.SupervisionEventCount();

            Deliver(listener, ConfigurationEventSource.Instance, "WebserviceFactoryStarted", "Web service factory started.");

            Assert.IsType<JalririoEventListener>(listener);
            Assert.Equal(before + 1, TestSupport.SupervisionEventCount());
        }

        [Fact]
        public void RedisListener_StoresEventsInRedisAndForwardsThem()
        {
            WriteConfigJson(@"{""WebServices"":{
                ""Performance"":{""Type"":""Norvedex.WebServiceFactory.Providers.Redis.Performance.RedisEventListenerProvider"",""Parameter"":""" + Redis + @""",""Level"":4},
                ""Logger"":{""Type"":""Norvedex.WebServiceFactory.Providers.Logging.LoggingProvider"",""Level"":4},
                ""Cache"":{""Type"":""Norvedex.WebServiceFactory.Providers.Cache.CacheProvider""}}}");
            var service = new ConfigurationService(ConfigurationService.ConfigType.File);
            service.Initialize();
            var before = TestSupport.SupervisionEventCount();
            var message = "error " + Guid.NewGuid();

            Deliver(service.Telemetry.InstanceListener, ErrorEventSource.Instance, "WebserviceFactoryError", "{0}", message);

            Assert.Equal(before + 1, TestSupport.SupervisionEventCount());
            using (var redis = ConnectionMultiplexer.Connect(Redis))
            {
                var key = "Event:" + ErrorEventSource.Instance.Guid;
                Assert.Contains("\"Message\":\"" + message + "\"", (string)redis.GetDatabase().StringGet(key));
                redis.GetDatabase().KeyDelete(key);
            }
        }

        [Fact]
        public void MacroBridge_ConfiguresTheWebAccessNodeWhenCreated()
        {
            new MacroBridge();

            var node = WebUtils.CallUrl(ConfigurationManager.AppSettings["NorvedexSiteProvider"] + "/mwasnode.mgsp?skey=" + ConfigurationManager.AppSettings["SecurityKey"] + "&msg=");
            var information = WebUtils.CallUrl(node + "/CallService.mwas?skey=" + ConfigurationManager.AppSettings["SecurityKey"] + "&", "##TOK##NorvedexSystemInformation##CTX####DATA####USR##");
            Assert.Contains("/NorvedexLicense=1 /FrontEnd=S /RUC=1 /CacheFileRootPath=" + AppDomain.CurrentDomain.BaseDirectory + "cache", information);
            Assert.Contains("/KA=1", information);
        }

        /// <summary>BeginSession validates the token at the sign-in server of [WebServices]Authentication.AuthenticationServerUrl and reads the JALRIRIO_AUTH_* claims there.</summary>
        [Fact]
        public void MacroSession_IsOpenedAndClosed()
        {
            using var uas = HostedProgram.Web("uas", new Dictionary<string, string>
            {
                ["NorvedexSiteProvider"] = ConfigurationManager.AppSettings["NorvedexSiteProvider"],
                ["NorvedexWebAccessProvider"] = ConfigurationManager.AppSettings["NorvedexWebAccessProvider"],
                ["SecurityKey"] = ConfigurationManager.AppSettings["SecurityKey"]
            }, 8794);
            var options = new OptionBridge();
            var token = new UasClient(options.GetAuthenticationServiceUrl().Result, "Ev1Prod00001")
                .AuthenticateRessourceOwnerAsync(ConfigurationManager.AppSettings["ClientId"], ConfigurationManager.AppSettings["ClientSecret"], "openid jalririo", "mary", "Spring-2024").Result;
            var bridge = new MacroBridge();

            var session = bridge.BeginSession(new MacroMetadata
            {
                AuthenticationToken = token.AccessToken, EnvironmentId = "Ev1Prod00001", RepositoryId = "Rp1Adoc00001", ProfileId = "Pf1Arch00001"
            });
            Assert.False(string.IsNullOrEmpty(session));
            bridge.CloseSession(session);

            var node = WebUtils.CallUrl(ConfigurationManager.AppSettings["NorvedexSiteProvider"] + "/mwasnode.mgsp?skey=" + ConfigurationManager.AppSettings["SecurityKey"] + "&msg=");
            Assert.Contains("Unknown session token", WebUtils.CallUrl(node + "/CloseSession.mwas?skey=" + ConfigurationManager.AppSettings["SecurityKey"] + "&", session));
        }
    }
}
