/*
 * Supplies IdentityServer with loggers backed by NorvedexLogger, all sharing the service provider
 * given at construction.
 */
using IdentityServer3.Core.Configuration;
using IdentityServer3.Core.Logging;
using Norvedex.WebServiceFactory.Extensions.Core;
using System;

namespace Norvedex.UAS.Extensions.Core.Logging
{
    public class NorvedexLoggerProvider : ILogProvider
    {
        private readonly Norvedex.WebServiceFactory.Interfaces.IServiceProvider _configurationService;

        public NorvedexLoggerProvider(Norvedex.WebServiceFactory.Interfaces.IServiceProvider configurationService)
        {
            _configurationService = configurationService;
        }

        public Logger GetLogger(String name)
        {
            // A method-group conversion, so each logger wraps a fresh NorvedexLogger sharing the
            // same service provider.
            Logger logger = new NorvedexLogger(_configurationService).Log;
            return logger;
        }

        public IDisposable OpenNestedContext(String message)
        {
            // No nested scope is created, so the message is never attached to later log entries.
            return null;
        }

        public IDisposable OpenMappedContext(String key, String value)
        {
            // The key and value are likewise not recorded.
            return null;
        }
    }
}
