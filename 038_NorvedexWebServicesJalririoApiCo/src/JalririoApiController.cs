/*
 * Declares an event source that writes two informational events, one listing environments and one
 * listing repositories, each tagged with a class type and a thread id. It also declares a Web API
 * controller under the "restapi/v1" route prefix. The controller resolves a service provider and
 * the shared event source once per type. Each constructor call enables that event source on the
 * provider's telemetry listener at LogAlways, then resolves the admin bridge from the plugin
 * container.
 */
using System;
using System.Diagnostics.Tracing;
using System.Threading;
using System.Web.Http;
using Norvedex.Bridge.Interfaces;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;
using EventLevel = System.Diagnostics.Tracing.EventLevel;

namespace Norvedex.WebServices.JalririoApi.Controllers
{
    [EventSource(Name = "MyEventSource")]
    internal class JalririoEventSource : EventSource
    {
        /// <summary>
        /// Lazy keeps a single JalririoEventSource per process, shared by every controller instance.
        /// </summary>
        public static readonly Lazy<JalririoEventSource> Log = new Lazy<JalririoEventSource>(() => new JalririoEventSource());

        /// <summary>
        /// The event id 1 here must match the first WriteEvent argument, and the three strings fill
        /// {0} to {2} of the message in order.
        /// </summary>
        [Event(1, Message = "ClassType: {0}, Thread: {1}, environments are: {2}.", Level = EventLevel.Informational)]
        public void GetEnvironments(string classType, string threadId, string environments)
        {
            // IsEnabled skips WriteEvent while no listener has enabled this source.
            if (IsEnabled())
                WriteEvent(1, classType, threadId, environments);
        }

        [Event(2, Message = "ClassType: {0}, Thread: {1}, repositories are: {2}.", Level = EventLevel.Informational)]
        public void GetRepositories(string classType, string threadId, string repositories)
        {
            if (IsEnabled())
                WriteEvent(2, classType, threadId, repositories);
        }
    }

    [RoutePrefix("restapi/v1")]
    public class JalririoController : ApiController
    {
        /// <summary>
        /// Static initializers run once for the type, before any constructor, so Svc and Telemetry
        /// are ready when the constructor uses them.
        /// </summary>
        private static readonly IServiceProvider Svc = PluginContainer.GetService<IServiceProvider>();
        private static readonly JalririoEventSource Telemetry = JalririoEventSource.Log.Value;

        private readonly IAdminBridge _adminBridge;

        public JalririoController()
        {
            // Runs on every construction, not once per process.
            Svc.Telemetry.InstanceListener.EnableEvents(Telemetry, EventLevel.LogAlways);
            this._adminBridge = PluginContainer.GetService<IAdminBridge>();
        }
    }
}
