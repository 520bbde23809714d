/*
 * Adds Microsoft account sign-in to an OWIN pipeline using JSON settings held in Parameters.
 * Configure reads those settings into MicrosoftConfig and does nothing unless the provider is
 * enabled and has both a client id and a secret. It then builds the middleware options, adds the
 * scopes and registers the middleware. Last, it writes a debug log entry of the settings with the
 * secret masked.
 */
using Norvedex.UAS.Extensions.Core;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Microsoft.Owin;
using Microsoft.Owin.Security.MicrosoftAccount;
using Newtonsoft.Json;
using Owin;
using System;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;

namespace Norvedex.UAS.IdentityProvider.Microsoft
{
    public class MicrosoftProvider : IIdentityProvider, IPlugin
    {
        public string EnvironmentName { get; set; }
        public string Namespace { get; set; } = "Microsoft";
        public string Parameters { get; set; }

        public void Configure(IAppBuilder appBuilder, string signInAsType)
        {
            // Parameters must be set before Configure runs; its JSON property names must match
            // those of MicrosoftConfig.
            var options = JsonConvert.DeserializeObject<MicrosoftConfig>(this.Parameters);
            if (options.Enabled && !string.IsNullOrEmpty(options.ClientId) && !string.IsNullOrEmpty(options.ClientSecret))
            {
                var service = PluginContainer.GetService<IServiceProvider>();

                // AuthenticationType comes from Namespace, so by default the middleware is named
                // "Microsoft". CallbackPath gets a leading slash, so "signin-ms" becomes
                // "/signin-ms".
                var msOptions = new MicrosoftAccountAuthenticationOptions
                {
                    ClientId = options.ClientId,
                    ClientSecret = options.ClientSecret,
                    Caption = options.Caption,
                    SignInAsAuthenticationType = signInAsType,
                    CallbackPath = new PathString("/" + options.CallBackPath),
                    AuthenticationType = Namespace,
                    Provider = new MicrosoftAccountAuthenticationProvider()
                    {
                        OnAuthenticated = (ctx) =>
                        {
                            // After each successful Microsoft sign-in, the returned identity
                            // becomes the request's user. A log line then records the user's name
                            // and the local time in invariant-culture format.
                            return Task.Run(() =>
                            {
                                ctx.OwinContext.Authentication.User = new ClaimsPrincipal(ctx.Identity);
                                service.Logger.Info(this.GetType(), "User " + ctx.Identity.Name + " is authenticated by Microsoft at " +
                                    DateTime.Now.ToString(CultureInfo.InvariantCulture));
                            });
                        }
                    }
                };

                // Scope is a list split on semicolons. "openid;;email" gives two scopes, "openid"
                // and "email", and a null or empty value adds none.
                var scopes = (options.Scope ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (scopes.Any())
                    foreach (var scope in scopes)
                        msOptions.Scope.Add(scope);

                appBuilder.UseMicrosoftAccountAuthentication(msOptions);
                // This copy of the settings, with the secret replaced by "***", is what gets
                // logged, so the real client secret does not appear in the debug output.
                var loggedOptions = new MicrosoftConfig
                {
                    Enabled = options.Enabled,
                    ClientId = options.ClientId,
                    ClientSecret = "***",
                    CallBackPath = options.CallBackPath,
                    Caption = options.Caption,
                    Scope = options.Scope
                };
                service.Logger.Debug(this.GetType(), this.Namespace + " Identity Provider Initialization with parameters : " + JsonConvert.SerializeObject(loggedOptions, Formatting.Indented));
            }
        }
    }
}
