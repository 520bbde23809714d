/*
 * Writes the text of every received event to the log4net logger "EventProviderLogger" at Debug
 * level, after formatting it with the payload.
 */
using log4net;
using log4net.Config;
using System;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Norvedex.WebServiceFactory.Providers.Performance
{
    public class Log4NetEventListener : EventListener
    {
        private ILog _logger;

        static Log4NetEventListener()
        {
            // Runs once per type, before the first instance, and loads log4net settings from the
            // application config.
            XmlConfigurator.Configure();
        }

        public Log4NetEventListener()
        {
            _logger = LogManager.GetLogger("EventProviderLogger");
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
                    // On a formatting failure the unformatted template is logged instead.
                    message = string.Format(message, eventArg.Payload.ToArray());
                }
                catch
                {
                }
            }

            _logger.Debug(message);
        }
    }
}
