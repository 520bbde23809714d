/*
 * Sets up the OWIN host: a Web API HttpConfiguration with service registrations, attribute routes,
 * configuration loading, optional Swagger, plugin API registrations, message handlers and a global
 * scope filter. Configuration fixes the order of these steps. RegisterServices fills
 * PluginContainer with bridges first, UseConfiguration must run before the web services
 * configuration is read from the container, and EnsureInitialized closes setup. The
 * ConfigurationMode app setting is read in several places and changes which bridges are registered
 * and whether the monitoring handler is added. On shutdown, a callback tied to the host's
 * disposing token sends a discard request to the configured web access provider.
 */
using Norvedex.Bridge;
using Norvedex.Bridge.Authentication;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.Configuration;
using Norvedex.UAS.Client;
using Norvedex.WebServiceFactory.Owin.Configuration;
using Microsoft.Owin.BuilderProperties;
using Owin;
using System;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Norvedex.WebServiceFactory.Models;
using Norvedex.WebServiceFactory.Owin.Interfaces;
using Swashbuckle.Application;
using Newtonsoft.Json;
using System.Configuration;
using Newtonsoft.Json.Serialization;
using Norvedex.WebServiceFactory.Extensions.Core;

namespace Norvedex.WebServiceFactory.Owin
{
    public class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();
            {
                RegisterServices(config);
                config.MapHttpAttributeRoutes();
                appBuilder.UseWebApi(config);
                appBuilder.UseConfiguration();
                // Read only after UseConfiguration, whose InstallPackages registers the
                // configuration service in PluginContainer.
                var configurationElement = PluginContainer
                    .GetService<Norvedex.WebServiceFactory.Models.ConfigurationElement>()
                    .WebServicesElement;

                ConfigureSwagger(configurationElement, config);
                DiscardMwasOnAppDisposing(appBuilder);
                RegisterApi(appBuilder, config);

                // Handlers run in the order added, so the authentication handler sees each request
                // before the monitoring one.
                config.MessageHandlers.Add(new NorvedexAuthMessageHandler(new UasClient(configurationElement.AuthenticationInformation.AuthenticationServerUrl, string.Empty)));
                var configurationMode = ConfigurationManager.AppSettings["ConfigurationMode"];
                // Unlike UseConfiguration, "File" is not treated as Standalone here, so File mode
                // still gets the monitoring handler.
                if (configurationMode != "Standalone")
                {
                    config.MessageHandlers.Add(new MonitorSnapshotMessageHandler());
                }

                config.Filters.Add(new HasScopeAttribute());
                // Routes, handlers and filters are added after UseWebApi, and this call
                // initializes the configuration once all of them are in place.
                config.EnsureInitialized();
            }
        }

        private static void RegisterServices(HttpConfiguration config)
        {
            // Web API discovers controllers through IAssembliesResolver, so this resolver decides
            // which assemblies' controllers are served.
            config.Services.Replace(typeof(IAssembliesResolver), new JalririoAssembliesResolver());

            PluginContainer.RegisterService(typeof(IAuthenticationBridge), new AuthenticationBridge());
            PluginContainer.RegisterService(typeof(IMacroBridge), new MacroBridge());
            var configurationMode = ConfigurationManager.AppSettings["ConfigurationMode"];
            // Standalone registers only the authentication, macro and admin bridges; every other
            // mode, including a missing setting, also registers the message, configuration and
            // option bridges.
            if (configurationMode == "Standalone")
            {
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

        private static void ConfigureSwagger(WebServicesElement configurationElement,
            HttpConfiguration config)
        {
            var hasSwagger = configurationElement.Swagger?.IsEnabled;
            // False when the Swagger section or its IsEnabled value is missing.
            if (hasSwagger.GetValueOrDefault())
            {
                // A non-empty Register value skips all Swagger setup in this method.
                if (string.IsNullOrEmpty(configurationElement.Swagger?.Register))
                {
                    config
                        .EnableSwagger(c =>
                        {
                            c.RootUrl(req => req.RequestUri.GetLeftPart(UriPartial.Authority) + req.GetRequestContext()?.VirtualPathRoot?.TrimEnd('/'));
                            c.SingleApiVersion(configurationElement.Swagger?.SwaggerVersion, configurationElement.Swagger?.SwaggerTitle);

                            // OAuth2
                            c.OAuth2("oauth2")
                                .Description("UAS OAuth2 Implicit Grant")
                                .Flow("implicit")
                                .AuthorizationUrl(configurationElement.Swagger?.ProxyUrl)
                                .Scopes(scopes =>
                                {
                                    scopes.Add("read", "Read access to protected resources");
                                    scopes.Add("write", "Write access to protected resources");
                                    scopes.Add("jalririo", "Jalririo access to protected resources");
                                });
                            c.OperationFilter<AssignOAuth2SecurityRequirements>();
                        })
                        .EnableSwaggerUi(c =>
                        {
                            // Swagger needs no null check here because IsEnabled was true, which
                            // requires the section to exist.
                            c.EnableOAuth2Support(
                                configurationElement.Swagger.ClientId,
                                configurationElement.Swagger.ClientSecret,
                                "jalririo-realm",
                                configurationElement.Swagger.SwaggerTitle,
                                " ");

                            c.DisableValidator();
                        });
                }
            }
        }

        private static void DiscardMwasOnAppDisposing(IAppBuilder appBuilder)
        {
            // Both are captured now so the shutdown callback can use them after the pipeline is
            // built.
            var svc = PluginContainer.GetService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>();
            var optionBridge = new OptionBridge();

            AppProperties props = new AppProperties(appBuilder.Properties);
            CancellationToken token = props.OnAppDisposing;
            // Hosts that supply no disposing token get no shutdown callback.
            if (token != CancellationToken.None)
            {
                token.Register(async () =>
                {
                    try
                    {
                        svc.Logger.Debug(typeof(Startup), "DiscardMwasOnAppDisposing");

                        // A missing NorvedexWebAccessProvider setting throws here and lands in the
                        // catch block.
                        var provider = ConfigurationManager.AppSettings["NorvedexWebAccessProvider"]
                            .TrimEnd('/');

                        // Any failure here or in the request is logged by the catch and not
                        // rethrown.
                        JalririoResult key = optionBridge.GetJalririoSecureKey();
                        var url = $"{provider}/Discard.mwas?skey={key.Result}&scope=-1&title=";

                        // The key is replaced with asterisks so it is not written to the log.
                        svc.Logger.Debug(typeof(Startup), $"MWAS DISCARD url: {provider}/Discard.mwas?skey=***&scope=-1&title=");
                        using (HttpClient client = new HttpClient())
                            await client.GetAsync(url);
                        svc.Logger.Debug(typeof(Startup), $"DiscardMwasOnAppDisposing done");
                    }
                    catch (Exception ex)
                    {
                        svc.Logger.Error(typeof(Startup), ex, "DiscardMwasOnAppDisposing");
                    }
                });
            }
        }

        private static void RegisterApi(IAppBuilder appBuilder, HttpConfiguration config)
        {
            // A null result means there are no registrars and nothing to do; each registrar
            // receives the same config and app builder, after Swagger setup and before the message
            // handlers are added.
            var apis = ApiRegisterContainer.GetAll();
            if (apis == null)
                return;

            foreach (var p in apis)
            {
                p.Register(config, appBuilder);
            }
        }
    }
}
