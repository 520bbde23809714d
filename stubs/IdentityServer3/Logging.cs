// Stand-in for IdentityServer3's logging (IdentityServer3.Core.Logging, the LibLog shape): a host sets
// its log provider and the framework's loggers write through it.
using System;

namespace IdentityServer3.Core.Logging
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public delegate bool Logger(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);

    public interface ILog
    {
        bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface ILogProvider
    {
        Logger GetLogger(string name);

        IDisposable OpenNestedContext(string message);

        IDisposable OpenMappedContext(string key, string value);
    }

    public static class LogProvider
    {
        private static ILogProvider _currentLogProvider;

        public static void SetCurrentLogProvider(ILogProvider logProvider)
        {
            _currentLogProvider = logProvider;
        }

        /// <summary>A logger that writes through the provider current at the time of each call; without one it writes nothing.</summary>
        public static ILog GetLogger(string name) => new ProviderLog(name);

        public static ILog GetLogger(Type type) => GetLogger(type.FullName);

        private sealed class ProviderLog : ILog
        {
            private readonly string _name;

            public ProviderLog(string name)
            {
                _name = name;
            }

            public bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                var provider = _currentLogProvider;
                return provider != null && provider.GetLogger(_name)(logLevel, messageFunc, exception, formatParameters);
            }
        }
    }
}
