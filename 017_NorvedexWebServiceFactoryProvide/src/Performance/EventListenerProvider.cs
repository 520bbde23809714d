/*
 * Supplies the EventListener that receives event-source events; the base Initialize creates a
 * JalririoEventListener, and subclasses can replace it through the protected setter.
 */
using Norvedex.WebServiceFactory.Interfaces;
using System.Diagnostics.Tracing;

namespace Norvedex.WebServiceFactory.Providers.Performance
{
    public class EventListenerProvider : IEventListenerProvider
    {
        public string Parameters { get; set; }

        public virtual void Initialize()
        {
            this.InstanceListener = new JalririoEventListener();
        }

        public EventListener InstanceListener { get; protected set; }

        public EventLevel EventLevel { get; set; }
    }
}
