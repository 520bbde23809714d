/*
 * Loads the JSON configuration either from a config.json beside the application or through a
 * configuration bridge. It registers the deserialized ConfigurationElement in the plugin container
 * and keeps the raw text. Construction loads at once, and Initialize has to run afterwards because
 * it reads that registered element to build the telemetry, logger and cache providers through
 * their managers. Initialize then enables the three event sources on the telemetry listener and
 * logs startup. GetConfiguration deserializes the kept text again into a type the caller chooses.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using Norvedex.WebServiceFactory.Owin;
using Newtonsoft.Json;
using ConfigurationElement = Norvedex.WebServiceFactory.Models.ConfigurationElement;

namespace Norvedex.Configuration
{
    public class ConfigurationService: Norvedex.WebServiceFactory.Interfaces.IServiceProvider, IDisposable
    {
        public enum ConfigType
        {
            File,
            Jalririo
        }

        #region private members

        private readonly ConfigType _configType;
        /// <summary>
        /// Raw JSON from the last successful HandleJson call; it stays null until then, and
        /// GetConfiguration checks for that.
        /// </summary>
        private string _fullJsonConfig;

        #endregion

        #region Properties

        public ILogger Logger { get; internal set; }

        public IEventListenerProvider Telemetry { get;  internal set; }

        public ICacheProvider CacheProvider { get; internal set; }

        #endregion

        #region Ctor

        /// <summary>
        /// The default constructor loads through the bridge source.
        /// </summary>
        public ConfigurationService() : this(ConfigType.Jalririo) { }


        public ConfigurationService(ConfigType configType)
        {
            _configType = configType;
            Load();
        }

        #endregion

        #region private members

        /// <summary>
        /// A ConfigType value outside the two cases, such as a cast integer, loads nothing and
        /// leaves _fullJsonConfig null.
        /// </summary>
        public void Load()
        {
            switch (_configType)
            {
                case ConfigType.File:
                    LoadFromFile();
                    break;
                case ConfigType.Jalririo:
                    LoadFromJalririo();
                    break;
            }
        }

        private void LoadFromFile()
        {
            // In a hosted web app the file is read from the bin subfolder of the base directory;
            // otherwise it comes from the base directory itself, because Path.Combine skips the
            // empty segment.
            var file = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HostingEnvironment.IsHosted ? "bin" : "", "config.json"));
            var jsonConfig = File.ReadAllText(file.FullName);
            HandleJson(jsonConfig);
        }

        private void LoadFromJalririo()
        {
            var configurationBridge = PluginContainer.GetService<IConfigurationBridge>();
            // Asks for the whole configuration under the key "ALL"; on error, the result text
            // becomes the exception message.
            JalririoResult response = configurationBridge.GetConfiguration("ALL");
            if (response.IsError)
            {
                throw new ConfigurationErrorsException(response.Result);
            }
            HandleJson(response.Result);
        }

        private void HandleJson(string jsonConfig)
        {
            // Null, empty or whitespace-only text stops here, before deserialization or
            // registration.
            if (string.IsNullOrWhiteSpace(jsonConfig))
            {
                throw new ApplicationException("Configuration has not been loaded.Please check SSP state");
            }
            var configuration = JsonConvert.DeserializeObject<ConfigurationElement>(jsonConfig);
            // The environment name becomes ALL whatever the JSON holds, and Initialize logs this
            // name at startup.
            configuration.WebServicesElement.Name = "ALL";
            PluginContainer.RegisterService(configuration);
            // The text is stored only after deserialization and registration succeed, so a parse
            // failure keeps the earlier text.
            _fullJsonConfig = jsonConfig;
        }

        #endregion

        #region IConfigurationService implementation

        public void Initialize()
        {
            // Reads the element that HandleJson registered, so a load must have succeeded first.
            WebServicesElement wsConfiguration = PluginContainer.GetService<ConfigurationElement>().WebServicesElement;

            // Each manager throws ConfigurationErrorsException for an unresolvable type, so a bad
            // provider name stops Initialize before any event source is enabled.
            Telemetry = TelemetryManager.Get(wsConfiguration.PerformanceInformation.Type, wsConfiguration.PerformanceInformation.Parameter, wsConfiguration.PerformanceInformation.Level);
            Logger = LoggerManager.Get(wsConfiguration.LoggerInformation.Type, wsConfiguration.LoggerInformation.Parameter, wsConfiguration.LoggerInformation.Level);
            CacheProvider = CacheManager.Get(wsConfiguration.CacheInformation.CacheProviderType, wsConfiguration.CacheInformation.Parameter);

            // All three sources use the performance level rather than the logger level, cast by
            // number to the framework EventLevel.
            Telemetry?.InstanceListener.EnableEvents(ConfigurationEventSource.Instance, (System.Diagnostics.Tracing.EventLevel)wsConfiguration.PerformanceInformation.Level);
            Telemetry?.InstanceListener.EnableEvents(LoggingEventSource.Instance, (System.Diagnostics.Tracing.EventLevel)wsConfiguration.PerformanceInformation.Level);
            Telemetry?.InstanceListener.EnableEvents(ErrorEventSource.Instance, (System.Diagnostics.Tracing.EventLevel)wsConfiguration.PerformanceInformation.Level);

            // It is raised after the sources are enabled, so the telemetry listener can receive
            // it.
            ConfigurationEventSource.Instance.WebserviceFactoryStarted();
            Logger?.Info(typeof(ConfigurationService), "System is started for environment " + wsConfiguration.Name);
            Logger?.Info(typeof(ConfigurationService),
                string.Format("System has registered Performance provider ({0}) with level : {1}", wsConfiguration.PerformanceInformation.Type, wsConfiguration.PerformanceInformation.Level));
            Logger?.Info(typeof(ConfigurationService), string.Format("System has registered Logger provider as ({0}) with level : {1}", wsConfiguration.LoggerInformation.Type, wsConfiguration.LoggerInformation.Level));
            Logger?.Info(typeof(ConfigurationService), "System has registered Cache provider as (" + wsConfiguration.CacheInformation.CacheProviderType + ") ");
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isdisposed)
        {
        }

        public T GetConfiguration<T>() where T : new()
        {
            // Guards against a load that produced no text, such as an unmatched ConfigType.
            if (string.IsNullOrEmpty(_fullJsonConfig))
            {
                throw new ApplicationException("Configuration has not been loaded.Please check SSP state");
            }
            // The full document is deserialized on each call with nothing cached, so a type that
            // models only part of the JSON picks out just those members.
            return JsonConvert.DeserializeObject<T>(_fullJsonConfig);
        }


    }
}
