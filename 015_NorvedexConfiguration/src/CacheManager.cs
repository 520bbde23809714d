/*
 * Resolves a cache provider by type name from the plugin container and throws a configuration
 * error when none is found. Otherwise it sets the provider's parameter string, initializes it and
 * returns it.
 */
using System.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;

namespace Norvedex.Configuration
{
    internal static class CacheManager
    {
        public static ICacheProvider Get(string type, string parameter)
        {
            var cache = PluginContainer.Get<ICacheProvider>(type);
            if (cache == null)
                throw new ConfigurationErrorsException("Error with cache provider : cannot create any instance of " + type);
            cache.Parameters = parameter;
            cache.Initialize();
            return cache;
        }
    }
}
