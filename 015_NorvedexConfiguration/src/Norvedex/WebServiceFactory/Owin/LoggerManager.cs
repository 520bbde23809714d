/*
 * Resolves a logger by type name from the plugin container and throws a configuration error if
 * none is found. Otherwise it sets the parameter string and level before initializing the logger
 * and returning it.
 */
using System.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;

namespace Norvedex.WebServiceFactory.Owin
{
    internal static class LoggerManager
    {
        public static ILogger Get(string type, string parameter, EventLevel level)
        {
            var log = PluginContainer.Get<ILogger>(type);
            if (log == null)
                throw new ConfigurationErrorsException("Error with logging provider : cannot create any instance of " + type);
            log.Parameters = parameter;
            log.Level = level;
            log.Initialize();
            return log;  
        }
    }
}
