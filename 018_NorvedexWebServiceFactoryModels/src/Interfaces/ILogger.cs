/*
 * Contract of the pluggable logger: Level holds its event level, and each method takes the type
 * the message comes from.
 */
using System;
using Norvedex.WebServiceFactory.Models;

namespace Norvedex.WebServiceFactory.Interfaces
{
    /// <summary>
    /// Logging provider named by the configuration's Logger.Type.
    /// </summary>
    public interface ILogger : IPlugin
    {
        EventLevel Level { get; set; }

        void Initialize();

        /// <summary>
        /// Fatal and Error also take an event name and accept either a message or an exception;
        /// Info, Warn, Trace and Debug take a message only.
        /// </summary>
        void Fatal(Type classType, string message, string eventName);
        void Fatal(Type classType, Exception exception, string eventName);
        void Error(Type classType, string message, string eventName);
        void Error(Type classType, Exception exception, string eventName);
        void Info(Type classType, string message);
        void Warn(Type classType, string message);
        void Trace(Type classType, string message);
        void Debug(Type classType, string message);
    }
}
