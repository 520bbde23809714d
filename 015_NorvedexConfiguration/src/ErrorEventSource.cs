/*
 * A singleton EventSource, built lazily, with one error-level event that carries free text.
 * ConfigurationService enables it on the telemetry listener.
 */
using System;
using System.Diagnostics.Tracing;

namespace Norvedex.Configuration
{
    public class ErrorEventSource : EventSource
    {
        [Event(101, Level = EventLevel.Error, Message = "{0}")]
        public void WebserviceFactoryError(string message)
        {
            // The write is skipped unless a listener has enabled this source.
            if(IsEnabled())
                WriteEvent(101, message);
        }

        public static ErrorEventSource Instance { get { return Current.Value; } }

        private static readonly Lazy<ErrorEventSource> Current = new Lazy<ErrorEventSource>(() =>
        {
            return new ErrorEventSource();
        });
    }
}
