/*
 * Defines a lazily created single event source named Norvedex.UAS that writes an id, name,
 * category and message, and writes nothing unless a listener has enabled it.
 */
using System;
using System.Diagnostics.Tracing;

namespace Norvedex.UAS.Extensions.Core.Events
{
    [EventSource(Name = "Norvedex.UAS")]
    public class NorvedexAuthenticationEventSource : EventSource
    {
        public static readonly Lazy<NorvedexAuthenticationEventSource> Log =
            new Lazy<NorvedexAuthenticationEventSource>(() => new NorvedexAuthenticationEventSource());

        [Event(1)]
        public void Information(int eventId, string eventName, string eventCategory, string eventMessage)
        {
            if (IsEnabled())
            {
                // A null or empty message is replaced by the event name, so each written event
                // carries some text.
                WriteEvent(
                    eventId,
                    eventName,
                    eventCategory,
                    string.IsNullOrEmpty(eventMessage) ? eventName : eventMessage);
            }
        }

    }
}
