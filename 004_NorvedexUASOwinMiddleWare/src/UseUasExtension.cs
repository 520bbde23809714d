/*
 * Wires UAS authentication into an OWIN pipeline through an IAppBuilder extension method. UseUas
 * registers bridge services in PluginContainer, adds configuration, HSTS and IdentityServer
 * middleware, adds a message handler to the Web API configuration and enables informational events
 * from the authentication event source. Building the IdentityServer options sets the logger
 * provider and loads a factory fabric by type name. It then gives the fabric the cache provider's
 * parameters, initializes it and sets CSP from an app setting.
 */
using System;
using System.Diagnostics.Tracing;
using System.Net.Http;
using System.Web.Http;
using Norvedex.Bridge;
using Norvedex.Bridge.Authentication;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Standalone;
using Norvedex.UAS.Extensions.Core;
using Norvedex.UAS.Extensions.Core.Configuration;
using Norvedex.UAS.Extensions.Core.Events;
using Norvedex.UAS.Extensions.Core.Logging;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Owin;
using Norvedex.WebServiceFactory.Owin.Configuration;
using IdentityServer3.Core.Logging;
using Owin;
using System.Configuration;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;

namespace Norvedex.UAS.OwinMiddleWare
{
    public static class UseUasExtension
    {
        /// <summary>
        /// Returns the same app so calls can be chained; a null app throws ArgumentNullException
        /// before any service is registered.
        /// </summary>
        public static IAppBuilder UseUas(this IAppBuilder app, HttpConfiguration configuration)
        {
            if (app == null)
                throw new ArgumentNullException("app");

            // step 1 - register services
            RegisterServices();

            // step 2 - register owin middleware
            app.UseConfiguration();
            app.UseHsts(30);
            app.UseIdentityServer(GetIdentityServerOptions());

            // step 3 - register message handler
            configuration.MessageHandlers.Add(new MonitorSnapshotMessageHandler());

            // step 4 - attach ETW
            PluginContainer.GetService<IServiceProvider>().Telemetry.InstanceListener.EnableEvents(NorvedexAuthenticationEventSource.Log.Value, EventLevel.Informational);

            return app;
        }

        /// <summary>
        /// Both branches register option and admin bridges; only the non-standalone branch adds the
        /// message and configuration bridges and uses OptionBridge instead of
        /// OptionBridgeStandalone.
        /// </summary>
        private static void RegisterServices()
        {
            PluginContainer.RegisterService(typeof(IAuthenticationBridge), new AuthenticationBridge());

            // The comparison is exact and case-sensitive, so a missing key or a value such as
            // "standalone" takes the non-standalone branch.
            if (ConfigurationManager.AppSettings["ConfigurationMode"] == "Standalone")
            {
                PluginContainer.RegisterService(typeof(IOptionBridge), new OptionBridgeStandalone());
                PluginContainer.RegisterService(typeof(IAdminBridge), new AdminBridge());
            }
            else
            {
                PluginContainer.RegisterService(typeof(IMessageBridge), new MessageBridge());
                PluginContainer.RegisterService(typeof(IConfigurationBridge), new ConfigurationBridge());
                PluginContainer.RegisterService(typeof(IOptionBridge), new OptionBridge());
                PluginContainer.RegisterService(typeof(IAdminBridge), new AdminBridge());
            }
        }

        private static IdentityServer3.Core.Configuration.IdentityServerOptions GetIdentityServerOptions()
        {
            var serviceProvider = PluginContainer.GetService<IServiceProvider>();
            LogProvider.SetCurrentLogProvider(new NorvedexLoggerProvider(serviceProvider));

            var authenticationConfiguration = UasConfigurationService.Instance.GetConfiguration();
            // A null configuration or an empty DataComponentType falls back to the full name of
            // the in-memory fabric type.
            var identityServerFactoryFabricTypeName = !string.IsNullOrEmpty(authenticationConfiguration?.DataComponentType) 
                ? authenticationConfiguration?.DataComponentType 
                : typeof(DataComponent.InMemory.IdentityServerFactoryFabric).FullName;

            var identityServerFactoryFabric = PluginContainer.Get<IIdentityServerFactoryFabric>(identityServerFactoryFabricTypeName);
            if (identityServerFactoryFabric == null)
                throw new ConfigurationErrorsException("Cannot find any instance of type " + identityServerFactoryFabricTypeName);
            // The fabric gets its Parameters before Initialize runs and before it is passed on to
            // build the options.
            identityServerFactoryFabric.Parameters = serviceProvider.CacheProvider.Parameters;
            identityServerFactoryFabric.Initialize();

            var identityServerOptions = UasConfigurationService.Instance.GetIdentityServerOptions(identityServerFactoryFabric);

            // A missing CspEnabled key leaves CSP enabled; otherwise the value must read "true" or
            // "false" in any case, and other text makes Convert.ToBoolean throw a FormatException.
            identityServerOptions.CspOptions.Enabled = ConfigurationManager.AppSettings["CspEnabled"] == null || Convert.ToBoolean(ConfigurationManager.AppSettings["CspEnabled"]);

            return identityServerOptions;
        }
    }
}
