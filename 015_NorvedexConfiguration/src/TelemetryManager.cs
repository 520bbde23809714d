/*
 * Resolves an event listener provider by type name from the plugin container and throws a
 * configuration error if none is found. Otherwise it sets the parameters and level, then
 * initializes the provider.
 */
using System.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;

namespace Norvedex.Configuration
{
    internal static class TelemetryManager
    {
        public static IEventListenerProvider Get(string type, string parameter, EventLevel level)
        {
            var log = PluginContainer.Get<IEventListenerProvider>(type);
            if (log == null)
                throw new ConfigurationErrorsException("Error with event listener provider : cannot create any instance of " + type);
            log.Parameters = parameter;
            // The model's EventLevel is cast by numeric value to the framework's EventLevel.
            log.EventLevel = (System.Diagnostics.Tracing.EventLevel)level;
            log.Initialize();
            return log;
        }
    }
}
