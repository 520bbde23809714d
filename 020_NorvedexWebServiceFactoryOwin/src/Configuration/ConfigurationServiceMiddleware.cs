/*
 * Turns the ConfigurationMode app setting into a configuration service, publishes it through
 * PluginContainer, and can install packages and run initializers. UseConfiguration builds and
 * initializes the service, then hands it to InstallPackages. InstallPackages registers the
 * service, reads the web services configuration back from the container, and registers an
 * InstallPackager for that configuration's package source. When the installer flag is on, logging
 * and performance packages are installed through that packager, then every
 * IConfigurationInitializer type found is run. The static _logger is shared by all install steps
 * and is set only inside InstallPackages.
 */
using Norvedex.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using Owin;
using System.Configuration;
using System.IO;

namespace Norvedex.WebServiceFactory.Owin.Configuration
{
    public static class ConfigurationServiceMiddleWare
    {
        /// <summary>
        /// Set from the configuration service in InstallPackages; readers use ?. because it stays
        /// null until then.
        /// </summary>
        private static ILogger _logger;

        public static void UseConfiguration(this IAppBuilder appBuilder)
        {
            var configurationMode = ConfigurationManager.AppSettings["ConfigurationMode"];
            // Only the exact values "Standalone" or "File" pick the file source; any other value,
            // including a missing setting (null), picks Jalririo.
            var configurationType = (configurationMode == "Standalone" || configurationMode == "File")
                ? ConfigurationService.ConfigType.File
                : ConfigurationService.ConfigType.Jalririo;
            var configurationService = new ConfigurationService(configurationType);
            // Initialize runs before InstallPackages, which reads configuration through this
            // service.
            configurationService.Initialize();

            InstallPackages(configurationService);
        }

        internal static void InstallPackages(IServiceProvider configurationService)
        {
            PluginContainer.RegisterService(configurationService);
            var webServicesConfiguration = PluginContainer.GetService<Norvedex.WebServiceFactory.Models.ConfigurationElement>();
            // PackageInformation may be absent, in which case a null package source is passed to
            // the packager.
            var packager = new InstallPackager(webServicesConfiguration.WebServicesElement.PackageInformation?.PackageSource);
            // Registered before the install steps, which fetch the packager back from
            // PluginContainer rather than using this local.
            PluginContainer.RegisterService(typeof(IInstallPackager), packager);

            _logger = configurationService.Logger;
            // A missing PackageInformation or IsInstallerEnabled counts as disabled, so no
            // packages install and no initializers run.
            if (webServicesConfiguration.WebServicesElement.PackageInformation?.IsInstallerEnabled ?? false)
            {
                InstallLoggingProvider(webServicesConfiguration.WebServicesElement);
                InstallPerformanceProvider(webServicesConfiguration.WebServicesElement);
                InstallConfigurationInitializer(configurationService, webServicesConfiguration);
            }
        }

        private static void InstallPerformanceProvider(WebServicesElement wsfConfiguration)
        {
            _logger?.Info(typeof(ConfigurationServiceMiddleWare), $"InstallPerformanceProvider started");
            // Example: a performance name of "Perf" gives "Perf\lib\net461" on Windows.
            var performancePackageFolder = Path.Combine(wsfConfiguration.PerformanceInformation.Name, "lib", "net461");

            var packageInstaller = PluginContainer.GetService<IInstallPackager>();
            packageInstaller.InstallPackage(performancePackageFolder);
            _logger?.Info(typeof(ConfigurationServiceMiddleWare), $"InstallPerformanceProvider ended");
        }

        private static void InstallLoggingProvider(WebServicesElement wsfConfiguration)
        {
            _logger?.Info(typeof(ConfigurationServiceMiddleWare), $"InstallLoggingProvider started");
            var loggingPackageFolder = Path.Combine(wsfConfiguration.LoggerInformation.Name, "lib", "net461");

            var packageInstaller = PluginContainer.GetService<IInstallPackager>();
            packageInstaller.InstallPackage(loggingPackageFolder);
            _logger?.Info(typeof(ConfigurationServiceMiddleWare), $"InstallLoggingProvider ended");
        }

        private static void InstallConfigurationInitializer(IServiceProvider configurationService, Norvedex.WebServiceFactory.Models.ConfigurationElement configuration)
        {
            // Each type is created with Activator.CreateInstance, so it needs a public
            // parameterless constructor; an exception from one initializer propagates and the rest
            // do not run.
            var initializerTypes = AssemblyLoader.GetTypes<IConfigurationInitializer>();
            foreach (var initializerType in initializerTypes)
            {
                _logger?.Info(typeof(ConfigurationServiceMiddleWare), $"{initializerType.Assembly.FullName} initiliazation started");
                var initializer = (IConfigurationInitializer)System.Activator.CreateInstance(initializerType);
                initializer.Initialize(configuration, configurationService);
                _logger?.Info(typeof(ConfigurationServiceMiddleWare), $"{initializerType.Assembly.FullName} initiliazation ended");
            }
        }
    }
}
