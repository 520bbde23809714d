using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using Newtonsoft.Json.Linq;
using Norvedex.Bridge.Authentication;
using Norvedex.Configuration;
using Norvedex.Tests;
using Norvedex.UAS.Extensions.Core.Configuration;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Norvedex.UAS.Web.Configuration.UAS;
using Norvedex.WebServiceFactory.Extensions.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UasData.Tests
{
    /// <summary>The sign-in server's configuration as the configuration site publishes it, and the services it starts with.</summary>
    public static class Uas
    {
        /// <summary>The tests run un-hosted and keep their own .config.</summary>
        static Uas() => OwnConfiguration.Keep();

        public static string Redis => Environment.GetEnvironmentVariable("RedisConnection") ?? ConfigurationManager.AppSettings["RedisConnection"];

        /// <summary>The config.json the configuration site's publisher writes for a standalone front server with these CORS items.</summary>
        public static JObject Published(params (string Url, string Client)[] cors)
        {
            var settings = UasConfiguration.Tests.Settings.Standalone("http://127.0.0.1:8800", "http://127.0.0.1:8793/NorvedexSSP", "5D2E8B71C0A94F36");
            settings["general"]["signingCertificate"] = new JObject { ["certificateName"] = "UAS signing", ["certificatePassword"] = "pfx-secret" };
            settings["cors"]["corsItems"] = new JArray(cors.Select(c => new JObject { ["url"] = c.Url, ["client"] = c.Client }));
            var file = Path.GetTempFileName();
            try
            {
                new UasPublisher().Execute(settings.ToObject<UasSetting>(), PublishVersion.V770, null, file);
                return JObject.Parse(File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Writes config.json and starts the configuration service on it, as the sign-in server does, with the
        /// authentication bridge; the sign-in configuration service, read once per process, reads it afresh.
        /// </summary>
        public static ConfigurationService Start(JObject config)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json"), config.ToString());
            var service = new ConfigurationService(ConfigurationService.ConfigType.File);
            service.Initialize();
            PluginContainer.RegisterService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>(service);
            PluginContainer.RegisterService<IAuthenticationBridge>(new AuthenticationBridge());
            typeof(UasConfigurationService).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            return service;
        }

        public static string[] LoggedMessages() =>
            LogManager.GetRepository().GetAppenders().OfType<MemoryAppender>().SelectMany(a => a.GetEvents())
                .Select(e => e.RenderedMessage).ToArray();
    }
}
