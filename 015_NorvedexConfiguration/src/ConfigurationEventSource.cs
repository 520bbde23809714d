/*
 * Holds one informational event, raised at the end of ConfigurationService.Initialize after that
 * method enables this source on the telemetry listener. The source is a singleton built lazily on
 * the first read of Instance.
 */
using System;
using System.Diagnostics.Tracing;

namespace Norvedex.Configuration
{
    [EventSource(Name = "Norvedex.WebServiceFactory.Configuration")]
    // ReSharper disable once InconsistentNaming
    public class ConfigurationEventSource : EventSource
    {
        public static ConfigurationEventSource Instance { get { return Current.Value; } }

        private static readonly Lazy<ConfigurationEventSource> Current = new Lazy<ConfigurationEventSource>(() =>
        {
            return new ConfigurationEventSource();                        
        });

        [Event(100, Level = EventLevel.Informational, Message = "Web service factory started.")]
        public void WebserviceFactoryStarted()
        {
            // The check skips the write when no listener has enabled this source.
            if(IsEnabled())
                WriteEvent(100);
        }
    }
}
