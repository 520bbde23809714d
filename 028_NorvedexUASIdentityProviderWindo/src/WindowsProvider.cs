/*
 * Adds Windows authentication to the OWIN pipeline when its JSON settings enable it. Configure
 * turns Parameters into a WindowsConfig and returns without registering anything when Enabled is
 * false. Otherwise it gets the service provider from the plugin container and adds the middleware,
 * using Namespace as its authentication type and signInAsType for sign-in. After a user
 * authenticates, the callback sets the request user and logs the name. Set Parameters and
 * Namespace before calling Configure.
 */
using System;
using System.Threading.Tasks;
using Norvedex.UAS.Extensions.Core;
using Owin;
using Microsoft.Owin;
using System.Diagnostics;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.UAS.Owin.Security.Windows;
using Norvedex.UAS.Owin.Security.Windows.Provider;

using Newtonsoft.Json;

namespace Norvedex.UAS.IdentityProvider.Windows
{
    public class WindowsProvider : IIdentityProvider, IPlugin
    {
        public string EnvironmentName { get; set; }

        public string Parameters { get; set; }

        public void Configure(IAppBuilder appBuilder, string signInAsType)
        {
            // Fields missing from the JSON keep their defaults, so Caption stays "Windows" unless
            // it is given.
            WindowsConfig config = JsonConvert.DeserializeObject<WindowsConfig>(Parameters);

            if (!config.Enabled)
            {
                return;
            }

            // Fetched once here and captured by the authenticated callback as well as by the debug
            // log below.
            var serviceProvider = PluginContainer.GetService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>();

            appBuilder.UseWindowsAuthentication(new WindowsAuthenticationOptions
            {
                ServerUrl = config.ServerUrl,
                ClientId = "windows",
                ClientSecret = "windows",
                Caption = config.Caption,
                SignInAsAuthenticationType = signInAsType,
                CallbackPath = new PathString("/signin-windows"),
                AuthenticationType = this.Namespace,
                Provider = new WindowsAuthenticationProvider
                {
                    OnAuthenticated = (ctx) =>
                    {
                        // Runs on the thread pool; the returned task completes after the user is
                        // set and the log line is written.
                        return Task.Run(() =>
                        {
                            // Builds the request principal from the identity that the middleware
                            // produced.
                            ctx.OwinContext.Authentication.User = new System.Security.Claims.ClaimsPrincipal(ctx.Identity);
                            serviceProvider.Logger.Info(this.GetType(), "User " + ctx.Identity.Name + " is authenticated by Windows at " + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        });
                    }
                }                
            }
            );

            // Logged only when the provider is enabled, after the middleware is registered.
            serviceProvider.Logger.Debug(this.GetType(), this.Namespace + " Identity Provider Initialization with parameters : " + Newtonsoft.Json.JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented));
        }

        /// <summary>
        /// Also serves as the middleware's AuthenticationType and as the prefix of the debug log.
        /// </summary>
        public string Namespace { get; set; } = "Windows";
    }
}
