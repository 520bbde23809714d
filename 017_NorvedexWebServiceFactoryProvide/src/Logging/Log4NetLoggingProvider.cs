/*
 * Sends log messages to log4net for the pipeline defined by LoggingProvider. Initialize loads the
 * log4net configuration, preferring the app config "log4net" section and then a file path given in
 * Parameters. It throws ConfigurationErrorsException when neither is found, and only after that
 * fetches the "WSFLogger" logger. InnerLogHandle is called by the base class after its own level
 * filter; it checks log4net's threshold through ParseLevel and hands the text to the matching
 * log4net method.
 */
using log4net;
using log4net.Config;
using Norvedex.WebServiceFactory.Models;
using System;
using System.Configuration;
using System.IO;

namespace Norvedex.WebServiceFactory.Providers.Logging
{
    public class Log4NetLoggingProvider : LoggingProvider
    {
        private ILog _logger;

        #region Methods

        public override void Initialize()
        {
            if (ConfigurationManager.GetSection("log4net") != null)
                XmlConfigurator.Configure();
            else if (!string.IsNullOrEmpty(Parameters) && File.Exists(Parameters))
                XmlConfigurator.Configure(new FileInfo(Parameters));
            else
                throw new ConfigurationErrorsException("Unable to find the log4Net configuration.");

            // Must follow configuration so the logger picks up the loaded appenders;
            // InnerLogHandle relies on this field being set.
            _logger = LogManager.GetLogger("WSFLogger");

            base.Initialize();
        }

        protected override void InnerLogHandle(Type classType, string message, EventLevel level)
        {
            // Skips building the message string when log4net would discard it anyway.
            if (!this._logger.Logger.IsEnabledFor(ParseLevel(level)))
                return;

            // The type's string form prefixes the text, so typeof(CacheProvider) and "started"
            // become "Norvedex.WebServiceFactory.Providers.Cache.CacheProvider - started".
            var currentMessage = classType + " - " + message;

            switch (level)
            {
                // Emerg and Fatal both go to log4net Fatal; ParseLevel checks Emergency and
                // Fatal for them.
                case EventLevel.Emerg:
                case EventLevel.Fatal:
                    _logger.Fatal(currentMessage);
                    break;
                case EventLevel.Error:
                    _logger.Error(currentMessage);
                    break;
                case EventLevel.Warn:
                    _logger.Warn(currentMessage);
                    break;
                case EventLevel.Info:
                    _logger.Info(currentMessage);
                    break;
                case EventLevel.Debug:
                default:
                    // Values outside the named cases fall through to Debug, matching the default
                    // in ParseLevel.
                    _logger.Debug(currentMessage);
                    break;                
            }
        }

        private log4net.Core.Level ParseLevel(EventLevel level)
        {
            switch (level)
            {
                case EventLevel.Emerg:
                    return log4net.Core.Level.Emergency;
                case EventLevel.Fatal:
                    return log4net.Core.Level.Fatal;
                case EventLevel.Error:
                    return log4net.Core.Level.Error;
                case EventLevel.Warn:
                    return log4net.Core.Level.Warn;
                case EventLevel.Info:
                    return log4net.Core.Level.Info;
                case EventLevel.Debug:
                default:
                    // Debug maps to the log4net Debug level, so the enabled check passes
                    // whenever the logger is enabled at Debug or lower.
                    return log4net.Core.Level.Debug;
            }
        }

        #endregion
    }
}
