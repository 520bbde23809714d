/*
 * Base logging provider that turns the ILogger calls into level-tagged messages and filters them
 * against the Level property, which defaults to Info. Messages that pass go to the overridable
 * InnerLogHandle, which does nothing here. Fatal and Error calls take a path that also raises an
 * ErrorEventSource event named by the caller, while Info, Warn, Trace and Debug only log.
 */
using Norvedex.Configuration;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using System;

namespace Norvedex.WebServiceFactory.Providers.Logging
{
    public class LoggingProvider : ILogger
    {
        #region Properties

        public string Parameters { get; set; }

        #endregion

        #region Methods

        public virtual void Initialize()
        {
        }

        private void Log(Type classType, string message, EventLevel level)
        {
            // The check uses the enum's numeric order: a message is kept only when its level is
            // not greater than the configured Level.
            if (level > this.Level)
                return;

            InnerLogHandle(classType, message, level);
        }

        private void Error(Type classType, string message, string eventName, EventLevel level)
        {
            if (level > this.Level)
                return;

            InnerLogHandle(classType, message, level);

            // Raised only after the message has passed the level filter, so a filtered-out error
            // produces no event either.
            ErrorEventSource.Instance.WebserviceFactoryError(eventName);
        }

        protected virtual void InnerLogHandle(Type classType, string message, EventLevel level)
        {
        }

        #endregion
        #region ILogger Members

        public void Fatal(Type classType, string message, string eventName)
        {
            Error(classType, message, eventName, EventLevel.Fatal);
        }

        public void Fatal(Type classType, Exception exception, string eventName)
        {
            // Only the exception's Message is logged; its type and stack trace are dropped.
            Error(classType, exception.Message, eventName, EventLevel.Fatal);
        }

        public void Error(Type classType, string message, string eventName)
        {
            Error(classType, message, eventName, EventLevel.Error);
        }

        public void Error(Type classType, Exception exception, string eventName)
        {
            Error(classType, exception.Message, eventName, EventLevel.Error);
        }

        public void Info(Type classType, string message)
        {
            Log(classType, message, EventLevel.Info);
        }

        public void Warn(Type classType, string message)
        {
            Log(classType, message, EventLevel.Warn);
        }

        public void Trace(Type classType, string message)
        {
            // Trace has no level of its own and is logged exactly like Debug.
            Log(classType, message, EventLevel.Debug);
        }

        public void Debug(Type classType, string message)
        {
            Log(classType, message, EventLevel.Debug);
        }

        public EventLevel Level { get; set; } = EventLevel.Info;

        #endregion
    }
}
