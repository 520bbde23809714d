/*
 * A lazily built singleton EventSource, named for logging, with one informational event that
 * reports a provider type and name as registered. ConfigurationService enables it on the telemetry
 * listener.
 */
using System;
using System.Diagnostics.Tracing;

namespace Norvedex.Configuration
{
    [EventSource(Name = "Norvedex.WebServiceFactory.Logging")]
    // ReSharper disable once InconsistentNaming
    public class LoggingEventSource : EventSource
    {
        public static LoggingEventSource Instance { get { return Current.Value; } }

        private static readonly Lazy<LoggingEventSource> Current = new Lazy<LoggingEventSource>(() =>
        {
            return new LoggingEventSource();
        });
        #region Log event

        [Event(100, Level = EventLevel.Informational, Message = "Provider {0} - {1} is registered")]
        internal void ProviderIsRegistered(string providerType, string providerName)
        {
            // The check avoids building the payload when no listener is attached.
            if(IsEnabled())
                WriteEvent(100, providerType, providerName);
        }

        #endregion
    }
}
