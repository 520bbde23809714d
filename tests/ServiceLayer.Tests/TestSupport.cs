using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using Newtonsoft.Json.Linq;
using Norvedex.Bridge.Core;
using Norvedex.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceLayer.Tests
{
    public static class TestSupport
    {
        /// <summary>The tests run un-hosted and keep their own .config.</summary>
        static TestSupport() => OwnConfiguration.Keep();

        /// <summary>Number of supervision events the site provider has received, read from its diagnostics.</summary>
        public static int SupervisionEventCount()
        {
            var reply = WebUtils.CallUrl(ConfigurationManager.AppSettings["NorvedexSiteProvider"] + "/diag.mgsp?skey=" + ConfigurationManager.AppSettings["SecurityKey"]);
            var message = (string)JObject.Parse(reply)["Steps"].First(s => (string)s["name"] == "Supervision")["message"];
            return int.Parse(message.Split(' ')[0]);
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
