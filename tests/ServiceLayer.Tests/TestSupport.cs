using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Appender;
using Newtonsoft.Json.Linq;
using Norvedex.Bridge.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceLayer.Tests
{
    /// <summary>Starts the core stand-in (CoreServer.exe beside the tests) on the port of the NorvedexSiteProvider setting, over core.json.</summary>
    public class CoreServerFixture : IDisposable
    {
        private readonly Process _process;

        public CoreServerFixture()
        {
            TestSupport.Init();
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

        /// <summary>Number of supervision events the site provider has received, read from its diagnostics.</summary>
        public static int SupervisionEventCount()
        {
            var reply = WebUtils.CallUrl(ConfigurationManager.AppSettings["NorvedexSiteProvider"] + "/diag.mgsp?skey=" + ConfigurationManager.AppSettings["SecurityKey"]);
            var message = (string)JObject.Parse(reply)["Steps"].First(s => (string)s["name"] == "Supervision")["message"];
            return int.Parse(message.Split(' ')[0]);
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

    public static class TestSupport
    {
        /// <summary>
        /// The tests run un-hosted. Mono's System.Web, once touched (HostingEnvironment, WebConfigurationManager),
        /// makes ConfigurationManager read the web configuration of a hosted application, so an un-hosted process
        /// loses its own .config; the tests keep theirs.
        /// </summary>
        static TestSupport()
        {
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var own = configSystem?.GetValue(null);
            var hosted = System.Web.Hosting.HostingEnvironment.IsHosted; // loads System.Web's configuration system
            if (own != null && !hosted) configSystem.SetValue(null, own);
        }

        public static void Init()
        {
        }

        public static string Redis => Environment.GetEnvironmentVariable("RedisConnection") ?? ConfigurationManager.AppSettings["RedisConnection"];

        /// <summary>Writes the config.json that the configuration service reads in file mode.</summary>
        public static void WriteConfigJson(string json) =>
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json"), json);

        public static string[] LoggedMessages(string loggerName) =>
            LogManager.GetRepository().GetAppenders().OfType<MemoryAppender>().SelectMany(a => a.GetEvents())
                .Where(e => e.LoggerName == loggerName).Select(e => e.RenderedMessage).ToArray();

        /// <summary>
        /// Hands an event to a listener as EventSource would; Mono's EventSource never delivers events, so the
        /// listeners the providers create are given one directly.
        /// </summary>
        public static void Deliver(EventListener listener, EventSource source, string eventName, string message, params object[] payload)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var args = (EventWrittenEventArgs)typeof(EventWrittenEventArgs).GetConstructor(any, null, new[] { typeof(EventSource) }, null).Invoke(new object[] { source });
            typeof(EventWrittenEventArgs).GetProperty("EventName").SetValue(args, eventName);
            typeof(EventWrittenEventArgs).GetProperty("Message").SetValue(args, message);
            typeof(EventWrittenEventArgs).GetProperty("Payload").SetValue(args, new ReadOnlyCollection<object>(payload));
            typeof(EventListener).GetMethod("OnEventWritten", any).Invoke(listener, new object[] { args });
        }
    }
}
