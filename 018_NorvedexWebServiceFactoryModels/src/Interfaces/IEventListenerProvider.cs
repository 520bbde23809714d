using System.Diagnostics.Tracing;

namespace Norvedex.WebServiceFactory.Interfaces
{
    /// <summary>
    /// Performance (telemetry) provider named by the configuration's Performance.Type; its
    /// listener is what the event sources are enabled on.
    /// </summary>
    public interface IEventListenerProvider : IPlugin
    {
        EventLevel EventLevel { get; set; }

        void Initialize();

        EventListener InstanceListener { get; }
    }
}
