using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Appender;
using Newtonsoft.Json.Linq;
using Norvedex.Bridge.Authentication;
using Norvedex.Configuration;
using Norvedex.UAS.Extensions.Core.Configuration;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Norvedex.UAS.Web.Configuration.UAS;
using Norvedex.WebServiceFactory.Extensions.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UasData.Tests
{
    /// <summary>Starts the core stand-in (CoreServer.exe beside the tests) on the port of the NorvedexSiteProvider setting, over core.json.</summary>
    public class CoreServerFixture : IDisposable
    {
        private readonly Process _process;

        public CoreServerFixture()
        {
            Uas.Init();
            var site = new Uri(ConfigurationManager.AppSettings["NorvedexSiteProvider"]);
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var args = $"--port {site.Port} --data \"{Path.Combine(dir, "core.json")}\"";
            var exe = Path.Combine(dir, "CoreServer.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            _process = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, onMono ? $"\"{exe}\" {args}" : args)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            for (var i = 0; i < 100; i++)
            {
                try { using (new TcpClient(site.Host, site.Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("The core stand-in did not start on " + site);
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.Dispose();
        }
    }

    [CollectionDefinition("core")]
    public class CoreCollection : ICollectionFixture<CoreServerFixture>
    {
    }

    /// <summary>The sign-in server's configuration as the configuration site publishes it, and the services it starts with.</summary>
    public static class Uas
    {
        /// <summary>
        /// The tests run un-hosted. Mono's System.Web, once touched (HostingEnvironment), makes ConfigurationManager
        /// read the web configuration of a hosted application, so an un-hosted process loses its own .config; the
        /// tests keep theirs.
        /// </summary>
        static Uas()
        {
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var own = configSystem?.GetValue(null);
            var hosted = System.Web.Hosting.HostingEnvironment.IsHosted;
            if (own != null && !hosted) configSystem.SetValue(null, own);
        }

        public static void Init()
        {
        }

        public static string Redis => Environment.GetEnvironmentVariable("RedisConnection") ?? ConfigurationManager.AppSettings["RedisConnection"];

        /// <summary>The config.json the configuration site's publisher writes for a standalone front server with these CORS items.</summary>
        public static JObject Published(params (string Url, string Client)[] cors)
        {
            var settings = JObject.Parse(@"{
  general: { jalririoVersion: 'V2', topology: 'Standalone',
    frontserver: { useHttps: false, frontUrl: 'http://127.0.0.1:8800', sspUrl: 'http://127.0.0.1:8793/NorvedexSSP', securityKey: '5D2E8B71C0A94F36' },
    signingCertificate: { certificateName: 'UAS signing', certificatePassword: 'pfx-secret' } },
  provider: {
    saml2: { isEnabled: false, caption: 'ADFS', metadataCacheDuration: '1.00:00:00', validDuration: '00:10:00', metadataLocation: 'https://adfs.example/metadata.xml',
             entityId: 'urn:adfs', wantAssertionSigned: true, contactPerson: { contactEmail: 'it@example.com', contactType: 'Technical' },
             organization: { Language: 'en', DisplayName: 'Example', Name: 'Example', Url: 'https://example.com' } },
    Jalririo: { isEnabled: true },
    Microsoft: { isEnabled: false, caption: 'Microsoft', clientId: 'ms-id', clientSecret: 'ms-secret' },
    SalesForce: { isEnabled: false }, Google: { isEnabled: false },
    Windows: { isEnabled: false, caption: 'Windows' } },
  cors: { corsItems: [] }
}");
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
