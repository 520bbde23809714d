/*
 * Wires an OWIN application to sign users in through the UAS server by OpenID Connect, keeping the
 * result in a cookie. The HttpClient's base address, fixed in the constructor, is the only server
 * location used: it is the OIDC authority, and the userinfo endpoint is built from it. The
 * configuration-type overload registers bridge services, reads the UAS configuration, finds the
 * "dtpx" client and calls the manual overload. The manual overload registers cookie and OIDC
 * middleware, whose notification callbacks enrich the identity, recover from nonce errors and
 * choose redirect and logout parameters per request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel.Client;
using Norvedex.Bridge;
using Norvedex.Bridge.Authentication;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Standalone;
using Norvedex.Configuration;
using Norvedex.UAS.Extensions.Core.Configuration;

using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.Owin.Extensions;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.Notifications;
using Microsoft.Owin.Security.OpenIdConnect;

using Norvedex.UAS.DataComponent.Configuration;

using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;

using Owin;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;

namespace Norvedex.UAS.Client.Owin
{
    public class UasClientOwin : IUasClientOwin, IDisposable
    {
        /// <summary>
        /// Used for its BaseAddress, which serves as the authority and userinfo base; it is
        /// disposed in Dispose.
        /// </summary>
        private readonly HttpClient _client;
        private bool _disposed;

        public UasClientOwin(string address, HttpMessageHandler messageHandler = null)
        {
            _client = (messageHandler == null) ? new HttpClient() : new HttpClient(messageHandler);
            _client.BaseAddress = new Uri(address);
            // This assignment is process-wide, so each construction resets the allowed TLS
            // versions for every outgoing connection in the AppDomain.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        private const string ErrorUasUnavailable = "Jalririo Website can't contact UAS.Please see SSP and UAS log. Please check SSP url and state or security key.";

        #region Client Method UAS functions

        /// <summary>
        /// ConfigureJalririoClient with export configuration
        /// </summary>
        public void ConfigureJalririoClient(IAppBuilder app, ConfigurationService.ConfigType type)
        {
            try
            {
                PluginContainer.RegisterService<IConfigurationBridge>(new ConfigurationBridge());
                PluginContainer.RegisterService<IAuthenticationBridge>(new AuthenticationBridge());
                PluginContainer.RegisterService<IServiceProvider>(new ConfigurationService(type));

                // Only the option bridge depends on the configuration type; the other three
                // registrations are the same for both types.
                if (type == ConfigurationService.ConfigType.Jalririo)
                    PluginContainer.RegisterService<IOptionBridge>(new OptionBridge());
                else
                    PluginContainer.RegisterService<IOptionBridge>(new OptionBridgeStandalone());

                var uasConfiguration = UasConfigurationService.Instance.GetConfiguration();
                // Clients is searched by its values, and the match on "dtpx" ignores case under
                // the current culture. If nothing matches, FirstOrDefault returns a default pair
                // whose Value is null, so no middleware is registered and no error is raised.
                var jalririoClient = uasConfiguration.Clients.FirstOrDefault(c => string.Equals(c.Value.ClientId, "dtpx", StringComparison.CurrentCultureIgnoreCase)).Value;
                if (jalririoClient != null)
                {
                    // Stored scopes are semicolon-separated, but the OIDC scope parameter is
                    // space-separated, so "openid;profile" becomes "openid profile". RedirectUris
                    // is passed whole; the manual overload splits it.
                    ConfigureJalririoClient(app, jalririoClient.ClientId, jalririoClient.ClientSecret, jalririoClient.Scopes.Replace(";", " "), jalririoClient.RedirectUris,
                        jalririoClient.PostLogoutRedirectUris);
                }
            }
            catch (Exception ex)
            {
                // Writes the exception to the console, then rethrows it with its original stack
                // trace.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// ConfigureJalririoClient with manual configuration
        /// </summary>
        public void ConfigureJalririoClient(IAppBuilder app, string clientId, string clientSecret, string scope, string redirectUri, string postLogoutRedirectUri)
        {
            string[] redirectUris = redirectUri.Split(';');
            if (redirectUris.Length > 1)
                redirectUri = redirectUris[0];

            try
            {
                // Cookie middleware is registered first, and both options use "Cookies", so the
                // ticket produced by OIDC is persisted by this cookie middleware.
                app.SetDefaultSignInAsAuthenticationType("Cookies");
                app.UseCookieAuthentication(new CookieAuthenticationOptions());
                app.UseOpenIdConnectAuthentication(new OpenIdConnectAuthenticationOptions
                {
                    Authority = _client.BaseAddress.ToString(),
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    RequireHttpsMetadata = false,
                    RedirectUri = redirectUri,
                    PostLogoutRedirectUri = postLogoutRedirectUri,
                    SignInAsAuthenticationType = "Cookies",
                    ResponseType = "id_token token",

                    Scope = scope, // request specific claims from provider

                    Notifications = new OpenIdConnectAuthenticationNotifications
                    {
                        SecurityTokenValidated = async n =>
                        {
                            // The raw id_token is added as a claim so that the logout branch can
                            // read it back from the cookie identity as the id_token_hint.
                            var claimsToKeep = n.AuthenticationTicket.Identity.Claims.ToList();

                            claimsToKeep.Add(new Claim("id_token", n.ProtocolMessage.IdToken));

                            if (n.ProtocolMessage.AccessToken != null)
                            {
                                claimsToKeep.Add(new Claim("access_token", n.ProtocolMessage.AccessToken));

                                using (var userInfoClient = new UserInfoClient(_client.BaseAddress.ToString().TrimEnd('/') + "/connect/userinfo"))
                                {
                                    var response = await userInfoClient.GetAsync(n.ProtocolMessage.AccessToken);

                                    claimsToKeep.AddRange(response.Claims);
                                }
                            }

                            // Setting "name" and "role" as the name and role claim types makes
                            // Identity.Name and IsInRole read those claims.
                            var ci = new ClaimsIdentity(n.AuthenticationTicket.Identity.AuthenticationType, "name", "role");

                            ci.AddClaims(claimsToKeep);

                            // The ticket is replaced but its properties are kept, so values such
                            // as the redirect target survive.
                            n.AuthenticationTicket = new AuthenticationTicket(ci, n.AuthenticationTicket.Properties);
                        },
                        AuthenticationFailed = ctx =>
                        {
                            // When the nonce error carries code IDX10316, the default error
                            // handling is stopped and the browser is sent back to the same path
                            // and query, which starts a new sign-in.
                            if (ctx.Exception is OpenIdConnectProtocolInvalidNonceException
                                && ctx.Exception.Message.Contains("IDX10316"))
                            {
                                // Nonce expired, reauthenticate.
                                System.Diagnostics.Trace.WriteLine("Nonce expired, reauthenticating...");
                                ctx.HandleResponse();
                                ctx.Response.Redirect(ctx.Request.Uri.PathAndQuery);
                            }

                            // This check runs independently of the one above. An IDX10311 nonce
                            // error for a user who is already authenticated is passed over, and
                            // the request continues down the pipeline.
                            if (ctx.Exception is OpenIdConnectProtocolInvalidNonceException && ctx.OwinContext.Authentication.User.Identity.IsAuthenticated
                                && ctx.Exception.Message.Contains("IDX10311"))
                            {
                                System.Diagnostics.Trace.WriteLine("Skipping error IDX10311");
                                ctx.SkipToNextMiddleware();
                            }

                            return Task.FromResult(0);
                        },
                        RedirectToIdentityProvider = ctx =>
                        {
                            // Check End_Session
                            if (ctx.ProtocolMessage.RequestType.Equals(OpenIdConnectRequestType.Logout))
                            {
                                // Reads the id_token claim stored at sign-in; if the claim is
                                // missing, the hint is null.
                                var logoutRequest = ctx.OwinContext.Authentication.User.FindFirst("id_token")?.Value;

                                ctx.ProtocolMessage.IdTokenHint = logoutRequest;
                            }

                            if (ctx.ProtocolMessage.RequestType.Equals(OpenIdConnectRequestType.Authentication))
                            {
                                // Compares the current request URL with each configured redirect
                                // URI, ignoring case. On a match, that URI replaces the default
                                // first one, and if several match, the last wins.
                                foreach (var uri in redirectUris)
                                {
                                    if (string.Equals(ctx.Request.Uri.ToString(), uri, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        ctx.ProtocolMessage.RedirectUri = uri;
                                    }
                                }
                            }

                            return Task.FromResult(0);
                        }
                    }
                });
                // Makes the middleware registered before this marker run at the Authenticate stage
                // of an IIS integrated pipeline.
                app.UseStageMarker(PipelineStage.Authenticate);
            }
            catch (IOException)
            {
                // Replaces any IOException raised during registration with one that carries the
                // UAS-unavailable message.
                throw new IOException(ErrorUasUnavailable);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing, and a call with disposing false releases nothing, because
            // the HttpClient is the only resource held.
            if (!disposing || _disposed)
                return;

            _disposed = true;
            _client.Dispose();
        }

        #endregion
    }
}
