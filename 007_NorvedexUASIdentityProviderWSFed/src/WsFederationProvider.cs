using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.WsFederation;
using Norvedex.UAS.Extensions.Core;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Newtonsoft.Json;
using Owin;

namespace Norvedex.UAS.IdentityProvider.WSFederation
{
    class WsFederationConfig
    {
        /// <summary>
        /// Defaults to false when absent from the JSON, so the provider stays off unless enabled
        /// explicitly.
        /// </summary>
        public bool Enabled { get; set; }
        //The MetadataAddress represents the discovery endpoint of the WsFederation Provider.
        public string MetadataAddress { get; set; }

        // The Wtrealm is the identifier of this application or Relying Party as known to the WsFederation Provider
        public string Wtrealm { get; set; }

        // The auth type used by the app
        public string AuthenticationType { get; set; }

        // Callback path of the wsfederation signin middleware,
        // if this value is not set, the value is "/signin-wsfederation"
        public string CallbackPath { get; set; }

        // Login display text
        public string Caption { get; set; }
    }

    public class WsFederationProvider : IIdentityProvider
    {
        public string EnvironmentName { get; set; }
        public string Parameters { get; set; }

        public void Configure(IAppBuilder appBuilder, string signInAsType)
        {
            var wsFedConfig = JsonConvert.DeserializeObject<WsFederationConfig>(this.Parameters);
            // A null or "null" Parameters string, or a config with Enabled false or missing,
            // registers no middleware at all.
            if (wsFedConfig == null || !wsFedConfig.Enabled)
            {
                return;
            }

            // The sign-in type is assigned here explicitly. Options left unset below keep
            // the library defaults.
            var wsFedOptions = new WsFederationAuthenticationOptions()
            {
                SignInAsAuthenticationType = signInAsType
            };

            if (null != wsFedConfig.MetadataAddress)
            {
                wsFedOptions.MetadataAddress = wsFedConfig.MetadataAddress;
            }

            if (null != wsFedConfig.Wtrealm)
            {
                wsFedOptions.Wtrealm = wsFedConfig.Wtrealm;
            }

            if (null != wsFedConfig.AuthenticationType)
            {
                wsFedOptions.AuthenticationType = wsFedConfig.AuthenticationType;
            }

            if (null != wsFedConfig.CallbackPath)
            {
                // The configured value gets a leading slash prepended, so it must be given without
                // one; "signin-wsfed" becomes "/signin-wsfed", while "/signin-wsfed" would become
                // "//signin-wsfed".
                wsFedOptions.CallbackPath = new PathString("/" + wsFedConfig.CallbackPath);
            }
            else
            {
                wsFedOptions.CallbackPath = new PathString("/signin-wsfederation");
            }

            if (null != wsFedConfig.Caption)
            {
                wsFedOptions.Caption = wsFedConfig.Caption;
            }

            appBuilder.UseWsFederationAuthentication(wsFedOptions);

            // Logs the parsed settings as indented JSON, including the realm and metadata address,
            // after the middleware is registered.
            PluginContainer
                .GetService<IServiceProvider>()
                .Logger
                .Debug(this.GetType(), Namespace + " Identity Provider Initialization with parameters : " + JsonConvert.SerializeObject(wsFedConfig, Formatting.Indented));
        }

        /// <summary>
        /// Prefix for the initialization log message; settable so a host can relabel this provider.
        /// </summary>
        public string Namespace { get; set; } = "WsFederation";
    }
}
