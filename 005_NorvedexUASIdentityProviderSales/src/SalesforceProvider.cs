/*
 * Registers Salesforce OAuth sign-in on an OWIN pipeline from JSON settings. Configure parses
 * Parameters into SalesforceConfig and stops early unless the provider is enabled with a client id
 * and secret. It then builds the middleware options with fixed login.salesforce.com endpoints and
 * the configured callback, caption and scopes. The authenticated callback puts the resulting
 * identity on the request and logs the user through a service provider resolved once during
 * Configure. After registration it logs the settings used, leaving out the client secret.
 */
using Norvedex.UAS.Extensions.Core;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Owin;
using Owin.Security.Providers.Salesforce;
using System;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Norvedex.UAS.IdentityProvider.Salesforce
{
    public class SalesforceProvider : IIdentityProvider, IPlugin
    {
        public string EnvironmentName { get; set; }
       
        public string Namespace { get; set; } = "Salesforce";

        public string Parameters { get; set; }

        public void Configure(IAppBuilder appBuilder, string signInAsType)
        {
            // A missing Enabled key deserializes as false, so such settings take the early return.
            var config = JsonConvert.DeserializeObject<SalesforceConfig>(Parameters);
            if (!config.Enabled ||
                string.IsNullOrEmpty(config.ClientId) ||
                string.IsNullOrEmpty(config.ClientSecret))
            {
                return;
            }

            // Resolved once here and captured by the OnAuthenticated lambda, which runs later on
            // each sign-in.
            var serviceProvider = PluginContainer.GetService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>();
            SalesforceAuthenticationOptions salesforceAuthenticationOptions = new SalesforceAuthenticationOptions
            {
                ClientId = config.ClientId,
                ClientSecret = config.ClientSecret,
                Caption = config.Caption,
                SignInAsAuthenticationType = signInAsType,
                CallbackPath = new Microsoft.Owin.PathString("/" + config.CallBackPath),
                AuthenticationType = Namespace,
                Endpoints = new SalesforceAuthenticationOptions.SalesforceAuthenticationEndpoints
                {
                    AuthorizationEndpoint = "https://login.salesforce.com/services/oauth2/authorize",
                    TokenEndpoint = "https://login.salesforce.com/services/oauth2/token"

                },
                Provider = new SalesforceAuthenticationProvider
                {
                    OnAuthenticated = (ctx) =>
                    {
                        return Task.Run(() =>
                        {
                            // Sets the signed-in principal on the current OWIN context from the
                            // identity Salesforce returned.
                            ctx.OwinContext.Authentication.User = new ClaimsPrincipal(ctx.Identity);
                            serviceProvider.Logger.Info(GetType(), "User " + ctx.UserName + " is authenticated by Salesforce at " + DateTime.Now.ToString(CultureInfo.InvariantCulture));
                            return;
                        });
                    }
                }
            };
            // Scope is a semicolon-separated list, so "api;id" adds two scopes and null adds none.
            var scopes = config.Scope?.Split(';') ?? new string[0];
            if (scopes.Any())
            {
                foreach (var s in scopes)
                {
                    salesforceAuthenticationOptions.Scope.Add(s);
                }
            }
            appBuilder.UseSalesforceAuthentication(salesforceAuthenticationOptions);

            var loggedConfig = new
            {
                config.Enabled,
                config.ClientId,
                config.CallBackPath,
                config.Caption,
                config.Scope
            };
            serviceProvider.Logger.Debug(GetType(), Namespace + " Identity Provider Initialization with parameters : " + JsonConvert.SerializeObject(loggedConfig, Formatting.Indented));

        }



    }
}
