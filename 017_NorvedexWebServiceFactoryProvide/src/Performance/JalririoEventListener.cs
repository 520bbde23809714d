/*
 * Passes each event written by an enabled event source to the message bridge, then to an
 * overridable hook.
 */
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.WebServiceFactory.Extensions.Core;
using System;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Norvedex.WebServiceFactory.Providers.Performance
{
    // The jalririo event listener will send the generated message throut the event message bridge.
    public class JalririoEventListener : EventListener
    {
        private readonly IMessageBridge _messageBridge;
                
        public JalririoEventListener()
        {
            // The bridge is resolved once, at construction, from PluginContainer and is reused for
            // every event.
            _messageBridge = PluginContainer.GetService<IMessageBridge>();
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventArg)
        {
            if (eventArg == null)
            {
                throw new ArgumentNullException("eventArg");
            }

            var message = eventArg.Message;

            if (eventArg.Payload?.Any() == true)
            {
                try
                {
                    // Fills placeholders from the payload, so "Took {0} ms" with payload [42]
                    // becomes "Took 42 ms"; any formatting failure leaves the raw template.
                    message = string.Format(message, eventArg.Payload.ToArray());
                }
                catch
                {
                }
            }

            var jalririoMessage = new JalririoMessage
            {
                ServerName = Environment.MachineName,
                EventName = eventArg.EventName,
                EventData = message
            };

            // The bridge receives the event before InnerEventHandle runs, so an exception from
            // SetEvent skips the hook.
            _messageBridge.SetEvent(jalririoMessage);

            var eventData = new EventData
            {
                EventName = eventArg.EventName,
                ActivityId = eventArg.EventSource?.Guid ?? Guid.NewGuid(),
                EventSource = eventArg.EventSource?.Name,
                Opcode = eventArg.Opcode.ToString(),
                Message = message,
                DateTime = DateTime.Now
            };

            InnerEventHandle(eventData);
        }

        /// <summary>
        /// Subclasses override this to receive the assembled EventData; the base does nothing.
        /// </summary>
        protected virtual void InnerEventHandle(EventData eventData)
        {
        }
    }

    public struct EventData
    {
        #region Properties

        public string EventName { get; set; }
        public Guid ActivityId { get; set; }
        public string EventSource { get; set; }
        public string Opcode { get; set; }
        public string Message { get; set; }
        public DateTime DateTime { get; set; }
        public string Environment { get; set; }

        #endregion
    }
}
