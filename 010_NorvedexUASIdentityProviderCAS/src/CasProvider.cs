/*
 * Reads CAS settings from the JSON in Parameters and, when they are enabled, registers CAS sign-in
 * middleware on the OWIN pipeline, then logs the settings it used. Parameters must be set before
 * Configure runs, because it is the only source of settings.
 */
using Microsoft.Owin.Security;
using Norvedex.UAS.Extensions.Core;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Newtonsoft.Json;
using Owin;
using Owin.Security.CAS;
using System;

namespace Norvedex.UAS.IdentityProvider.CAS
{
    /// <summary>
    /// Shape of the JSON in Parameters; a property missing from the JSON leaves Enabled false and
    /// the strings null.
    /// </summary>
    class CasConfiguration
    {
        public bool Enabled { get; set; }
        public string AuthenticationType { get; set; }
        public string Caption { get; set; }
        public string ServerUrlBase { get; set; }
        public string CallbackPath { get; set; }
    }

    public class CasProvider : IIdentityProvider, IPlugin
    {
        public string Namespace { get; set; } = "CAS";
        public string EnvironmentName { get; set; }
        public string Parameters { get; set; }

        public void Configure(IAppBuilder appBuilder, string signInAsType)
        {
            var configuration = JsonConvert.DeserializeObject<CasConfiguration>(this.Parameters);
            // A disabled provider adds no middleware and writes no log entry.
            if (!configuration.Enabled) return;

            var casOptions = new CasAuthenticationOptions();
            // Only non-empty values replace the library defaults.
            if (!String.IsNullOrEmpty(configuration.ServerUrlBase)) casOptions.CasServerUrlBase = configuration.ServerUrlBase;
            if (!String.IsNullOrEmpty(configuration.Caption)) casOptions.Caption = configuration.Caption;
            // PathString needs a leading slash, so a value such as "cas" becomes "/cas".
            if (!String.IsNullOrEmpty(configuration.CallbackPath)) casOptions.CallbackPath = new Microsoft.Owin.PathString("/" + configuration.CallbackPath);
            if (!String.IsNullOrEmpty(configuration.AuthenticationType)) casOptions.AuthenticationType = configuration.AuthenticationType;

            casOptions.SignInAsAuthenticationType = signInAsType;
            // Whatever was assigned above, the middleware is registered under Namespace, which is
            // "CAS" unless reassigned.
            casOptions.AuthenticationType = Namespace;
            appBuilder.UseCasAuthentication(casOptions);

            var logger = PluginContainer.GetService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>().Logger;
            logger.Debug(this.GetType(), Namespace + " Identity Provider Initialization with parameters : " + JsonConvert.SerializeObject(configuration, Formatting.Indented));
        }
    }
}
