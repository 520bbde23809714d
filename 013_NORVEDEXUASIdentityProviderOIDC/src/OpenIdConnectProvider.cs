/*
 * Adds an OpenID Connect login to an OWIN pipeline, using a JSON settings string that must be
 * assigned to Parameters before Configure runs. Configure deserializes the settings and returns
 * without changes when the login is disabled or lacks a client id or secret. Otherwise it
 * registers cookie authentication and then the OpenID Connect middleware, whose signed-in identity
 * uses the caller's sign-in type. After registration it logs the settings with the secret masked,
 * through a service provider fetched from the plugin container.
 */
using Norvedex.UAS.Extensions.Core;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.Owin.Security.OpenIdConnect;
using Newtonsoft.Json;
using Owin;
using System.Threading.Tasks;

namespace NORVEDEX.UAS.IdentityProvider.OIDC
{
    /// <summary>
    /// provides OpenID Connect login mechanism
    /// </summary>
    public class OpenIdConnectProvider : IIdentityProvider
    {
        public string EnvironmentName { get; set; }

        public string Namespace { get; set; } = "OIDC";

        IServiceProvider _serviceProvider;

        /// <summary>
        /// plugin parameter.
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// configures the external login provider.
        /// </summary>
        /// <param name="appBuilder">app builder.</param>
        /// <param name="signInAsType">authentication type used to create a signed in identity.</param>
        public void Configure(IAppBuilder appBuilder, string signInAsType)
        {
            // Parameters must hold a JSON object; null or empty input fails here or at the Enabled
            // check below.
            OpenIdConnectConfig cfg = JsonConvert.DeserializeObject<OpenIdConnectConfig>(Parameters);
            // The early return leaves the pipeline untouched and _serviceProvider unset, so a
            // disabled or incomplete configuration produces no log entry.
            if (!cfg.Enabled || string.IsNullOrEmpty(cfg.ClientId) || string.IsNullOrEmpty(cfg.ClientSecret))
            {
                return;
            }

            _serviceProvider = PluginContainer.GetService<IServiceProvider>();
            appBuilder.UseCookieAuthentication(new Microsoft.Owin.Security.Cookies.CookieAuthenticationOptions());

            // The openid scope is always sent; extra scopes are appended space-separated, so a
            // Scope of "profile email" becomes "openid profile email".
            var scope = OpenIdConnectScope.OpenId;

            if (!string.IsNullOrEmpty(cfg.Scope))
            {
                scope = scope + " " + cfg.Scope;
            }

            // An empty Caption or ResponseType falls back to a fixed default, and the default
            // response type requests both a code and an id_token.
            var option = new OpenIdConnectAuthenticationOptions
            {
                ClientId = cfg.ClientId,
                RequireHttpsMetadata = false,
                ClientSecret = cfg.ClientSecret,
                Authority = cfg.Authority,
                RedirectUri = cfg.RedirectUri,
                PostLogoutRedirectUri = cfg.PostLogoutRedirectUri,
                Caption = !string.IsNullOrEmpty(cfg.Caption) ? cfg.Caption : "OpenIdCoonect",
                ResponseType = !string.IsNullOrEmpty(cfg.ResponseType) ? cfg.ResponseType : OpenIdConnectResponseType.CodeIdToken,
                Scope = scope,
                AuthenticationType = "OIDC",
                SignInAsAuthenticationType = signInAsType,

                Notifications = new OpenIdConnectAuthenticationNotifications
                {
                    RedirectToIdentityProvider = context =>
                    {
                        return Task.FromResult(0);
                    },

                    SecurityTokenValidated = context =>
                    {
                        return Task.FromResult(0);
                    },

                    AuthorizationCodeReceived = context =>
                    {
                        var token = context.Code;
                        return Task.FromResult(0);
                    },

                    AuthenticationFailed = context =>
                    {
                        // Marks the failure as handled, so the middleware does not rethrow the
                        // authentication error.
                        context.HandleResponse();
                        return Task.FromResult(0);
                    }
                }
            };

            appBuilder.UseOpenIdConnectAuthentication(option);

            // A separate copy is deserialized so that masking the secret for the log leaves cfg
            // unchanged.
            OpenIdConnectConfig loggedCfg = JsonConvert.DeserializeObject<OpenIdConnectConfig>(Parameters);
            loggedCfg.ClientSecret = "***";

            _serviceProvider.Logger.Debug(GetType(), Namespace + " Identity Provider Initialization with parameters : "
                + JsonConvert.SerializeObject(loggedCfg, Formatting.Indented));
        }
    }
}
