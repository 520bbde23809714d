// Stand-in for Katana's authentication pieces (Microsoft.Owin.Security: options, properties, tickets,
// notifications, the default sign-in type) and for the authentication middleware the identity providers
// call: Katana's cookies, OpenID Connect, WS-Federation and Microsoft account, and the community
// Owin.Security.Providers.Salesforce and Owin.Security.CAS. The sign-in services behind them can't be had,
// so they are plain: each registers its authentication type and caption in the pipeline, where
// IAuthenticationManager.GetAuthenticationTypes (what a login page lists) finds them; a challenge to one,
// or a request to the path the sign-in service would return to, is answered with 401 and a
// WWW-Authenticate header naming its authentication type and caption (the cookies middleware, which has no
// login page to send a challenge to, answers none). OpenID Connect's sign-in service is the project's own
// sign-in server: a challenge to it redirects there, as the middleware does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.Infrastructure;
using Microsoft.Owin.Security.MicrosoftAccount;
using Microsoft.Owin.Security.Notifications;
using Microsoft.Owin.Security.OpenIdConnect;
using Microsoft.Owin.Security.Provider;
using Microsoft.Owin.Security.WsFederation;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;
using AuthenticateDelegate = System.Func<string[], System.Action<System.Security.Principal.IIdentity, System.Collections.Generic.IDictionary<string, string>, System.Collections.Generic.IDictionary<string, object>, object>, object, System.Threading.Tasks.Task>;

// The SAML2 stand-in is plain the same way.
[assembly: InternalsVisibleTo("Sustainsys.Saml2")]

namespace Microsoft.Owin.Security
{
    public enum AuthenticationMode
    {
        Active,
        Passive,
    }

    /// <summary>What a login page shows of a middleware: its authentication type and caption.</summary>
    public class AuthenticationDescription
    {
        public AuthenticationDescription() : this(new Dictionary<string, object>(StringComparer.Ordinal)) { }

        public AuthenticationDescription(IDictionary<string, object> properties)
        {
            Properties = properties;
        }

        public IDictionary<string, object> Properties { get; }

        public string AuthenticationType
        {
            get => Properties.TryGetValue("AuthenticationType", out var value) ? value as string : null;
            set => Properties["AuthenticationType"] = value;
        }

        public string Caption
        {
            get => Properties.TryGetValue("Caption", out var value) ? value as string : null;
            set => Properties["Caption"] = value;
        }
    }

    public abstract class AuthenticationOptions
    {
        protected AuthenticationOptions(string authenticationType)
        {
            Description = new AuthenticationDescription();
            AuthenticationType = authenticationType;
            // Options start Passive here, while Katana's base options start Active. Challenges
            // treats a 401 that names no authentication type as a challenge only to Active
            // middleware, so here only the cookies options, set Active below, are challenged by
            // such a 401.
            AuthenticationMode = AuthenticationMode.Passive;
        }

        public string AuthenticationType
        {
            get => Description.AuthenticationType;
            set => Description.AuthenticationType = value;
        }

        public string Caption
        {
            get => Description.Caption;
            set => Description.Caption = value;
        }

        public AuthenticationMode AuthenticationMode { get; set; }

        public AuthenticationDescription Description { get; set; }
    }

    public class AuthenticationProperties
    {
        internal const string RedirectUriKey = ".redirect";

        public AuthenticationProperties() : this(null) { }

        public AuthenticationProperties(IDictionary<string, string> dictionary)
        {
            Dictionary = dictionary ?? new Dictionary<string, string>(StringComparer.Ordinal);
        }

        public IDictionary<string, string> Dictionary { get; }

        public string RedirectUri
        {
            get => Dictionary.TryGetValue(RedirectUriKey, out var value) ? value : null;
            set
            {
                if (value == null) Dictionary.Remove(RedirectUriKey);
                else Dictionary[RedirectUriKey] = value;
            }
        }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; }

        public AuthenticationProperties Properties { get; }
    }

    public static class AppBuilderSecurityExtensions
    {
        internal const string DefaultSignInAsAuthenticationTypeKey = "Microsoft.Owin.Security.Constants.DefaultSignInAsAuthenticationType";

        public static void SetDefaultSignInAsAuthenticationType(this global::Owin.IAppBuilder app, string authenticationType)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            app.Properties[DefaultSignInAsAuthenticationTypeKey] = authenticationType ?? throw new ArgumentNullException(nameof(authenticationType));
        }

        /// <summary>
        /// Returns null when no default was set, unlike Katana, which throws
        /// InvalidOperationException. So SignInAs can leave a middleware's
        /// SignInAsAuthenticationType null without any error.
        /// </summary>
        public static string GetDefaultSignInAsAuthenticationType(this global::Owin.IAppBuilder app) =>
            app.Properties.TryGetValue(DefaultSignInAsAuthenticationTypeKey, out var value) ? value as string : null;
    }
}

namespace Microsoft.Owin.Security.Infrastructure
{
    /// <summary>
    /// The OWIN security keys the middleware and the authentication manager share: "security.Authenticate", through
    /// which each middleware reports its description, and "security.Challenge", the types a response challenges.
    /// </summary>
    internal static class SecurityKeys
    {
        public const string Authenticate = "security.Authenticate";
        public const string Challenge = "security.Challenge";

        /// <summary>Chains the middleware's description into the request's "security.Authenticate" hook.</summary>
        public static void Describe(IDictionary<string, object> environment, AuthenticationDescription description)
        {
            var chained = environment.TryGetValue(Authenticate, out var previous) ? previous as AuthenticateDelegate : null;
            environment[Authenticate] = new AuthenticateDelegate(async (types, callback, state) =>
            {
                if (types == null) callback(null, null, description.Properties, state);
                if (chained != null) await chained(types, callback, state);
            });
        }

        /// <summary>Whether a 401 response challenges this authentication type (by name, or any when active and none named).</summary>
        public static bool Challenges(IDictionary<string, object> environment, AuthenticationOptions options, out AuthenticationProperties properties)
        {
            properties = null;
            if (!environment.TryGetValue("owin.ResponseStatusCode", out var status) || (int)status != 401)
                return false;
            var challenge = environment.TryGetValue(Challenge, out var value) ? value as Tuple<string[], IDictionary<string, string>> : null;
            bool named = challenge != null && challenge.Item1 != null && challenge.Item1.Length > 0;
            if (named ? !challenge.Item1.Contains(options.AuthenticationType, StringComparer.Ordinal) : options.AuthenticationMode != AuthenticationMode.Active)
                return false;
            properties = new AuthenticationProperties(challenge?.Item2);
            return true;
        }
    }

    /// <summary>The plain middleware of a sign-in service that can't be had (see the file's top).</summary>
    internal static class PlainAuthentication
    {
        /// <summary>challenge, if given, answers a challenge in place of the plain 401.</summary>
        public static global::Owin.IAppBuilder UsePlain(global::Owin.IAppBuilder app, AuthenticationOptions options, string returnPath,
            Func<IDictionary<string, object>, Task> challenge = null)
        {
            return app.Use(new Func<AppFunc, AppFunc>(next => async environment =>
            {
                SecurityKeys.Describe(environment, options.Description);
                string path = (string)environment["owin.RequestPathBase"] + (string)environment["owin.RequestPath"];
                if (returnPath == null || !(path.Equals(returnPath, StringComparison.OrdinalIgnoreCase)
                    || ((string)environment["owin.RequestPath"]).Equals(returnPath, StringComparison.OrdinalIgnoreCase)))
                {
                    await next(environment);
                    if (!SecurityKeys.Challenges(environment, options, out _))
                        return;
                    if (challenge != null)
                    {
                        await challenge(environment);
                        return;
                    }
                }
                environment["owin.ResponseStatusCode"] = 401;
                ((IDictionary<string, string[]>)environment["owin.ResponseHeaders"])["WWW-Authenticate"] =
                    new[] { options.AuthenticationType + (options.Caption == null ? "" : " realm=\"" + options.Caption.Replace("\"", "'") + "\"") };
            }));
        }

        /// <summary>The path part of an absolute or app-relative address (RedirectUri), or null.</summary>
        public static string PathOf(string address) =>
            string.IsNullOrEmpty(address) ? null : Uri.TryCreate(address, UriKind.Absolute, out var uri) ? uri.AbsolutePath : address;

        public static string SignInAs(global::Owin.IAppBuilder app, string signInAsAuthenticationType) =>
            string.IsNullOrEmpty(signInAsAuthenticationType) ? app.GetDefaultSignInAsAuthenticationType() : signInAsAuthenticationType;
    }
}

namespace Microsoft.Owin.Security.Provider
{
    public abstract class BaseContext
    {
        protected BaseContext(IOwinContext context)
        {
            OwinContext = context;
        }

        public IOwinContext OwinContext { get; }

        public IOwinRequest Request => OwinContext.Request;

        public IOwinResponse Response => OwinContext.Response;
    }
}

namespace Microsoft.Owin.Security.Notifications
{
    public class BaseNotification<TOptions> : BaseContext
    {
        public BaseNotification(IOwinContext context, TOptions options) : base(context)
        {
            Options = options;
        }

        public TOptions Options { get; }

        public bool HandledResponse { get; private set; }

        public bool Skipped { get; private set; }

        /// <summary>The middleware stops: the notification has answered the request.</summary>
        public void HandleResponse() => HandledResponse = true;

        /// <summary>The middleware passes the request on to the next one.</summary>
        public void SkipToNextMiddleware() => Skipped = true;
    }

    public class RedirectToIdentityProviderNotification<TMessage, TOptions> : BaseNotification<TOptions>
    {
        public RedirectToIdentityProviderNotification(IOwinContext context, TOptions options) : base(context, options) { }

        public TMessage ProtocolMessage { get; set; }
    }

    public class SecurityTokenValidatedNotification<TMessage, TOptions> : BaseNotification<TOptions>
    {
        public SecurityTokenValidatedNotification(IOwinContext context, TOptions options) : base(context, options) { }

        public AuthenticationTicket AuthenticationTicket { get; set; }

        public TMessage ProtocolMessage { get; set; }
    }

    public class AuthenticationFailedNotification<TMessage, TOptions> : BaseNotification<TOptions>
    {
        public AuthenticationFailedNotification(IOwinContext context, TOptions options) : base(context, options) { }

        public Exception Exception { get; set; }

        public TMessage ProtocolMessage { get; set; }
    }

    public class AuthorizationCodeReceivedNotification : BaseNotification<OpenIdConnectAuthenticationOptions>
    {
        public AuthorizationCodeReceivedNotification(IOwinContext context, OpenIdConnectAuthenticationOptions options) : base(context, options) { }

        public AuthenticationTicket AuthenticationTicket { get; set; }

        public string Code { get; set; }

        public OpenIdConnectMessage ProtocolMessage { get; set; }
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions : AuthenticationOptions
    {
        public CookieAuthenticationOptions() : base("Cookies")
        {
            AuthenticationMode = AuthenticationMode.Active;
        }
    }
}

namespace Microsoft.Owin.Security.OpenIdConnect
{
    public class OpenIdConnectAuthenticationOptions : AuthenticationOptions
    {
        /// <summary>
        /// The mode stays Passive from the base, unlike Katana's OpenID Connect options, which are
        /// Active. So here a 401 redirects to the authority only when its challenge names
        /// "OpenIdConnect".
        /// </summary>
        public OpenIdConnectAuthenticationOptions() : base("OpenIdConnect")
        {
            Caption = "OpenIdConnect";
            ResponseType = OpenIdConnectResponseType.CodeIdToken;
            Scope = OpenIdConnectScope.OpenIdProfile;
            RequireHttpsMetadata = true;
            Notifications = new OpenIdConnectAuthenticationNotifications();
        }

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Authority { get; set; }
        public string RedirectUri { get; set; }
        public string PostLogoutRedirectUri { get; set; }
        public bool RequireHttpsMetadata { get; set; }
        public string ResponseType { get; set; }
        public string Scope { get; set; }
        public string SignInAsAuthenticationType { get; set; }
        public OpenIdConnectAuthenticationNotifications Notifications { get; set; }
    }

    public class OpenIdConnectAuthenticationNotifications
    {
        public Func<RedirectToIdentityProviderNotification<OpenIdConnectMessage, OpenIdConnectAuthenticationOptions>, Task> RedirectToIdentityProvider { get; set; } = notification => Task.FromResult(0);
        public Func<SecurityTokenValidatedNotification<OpenIdConnectMessage, OpenIdConnectAuthenticationOptions>, Task> SecurityTokenValidated { get; set; } = notification => Task.FromResult(0);
        public Func<AuthorizationCodeReceivedNotification, Task> AuthorizationCodeReceived { get; set; } = notification => Task.FromResult(0);
        public Func<AuthenticationFailedNotification<OpenIdConnectMessage, OpenIdConnectAuthenticationOptions>, Task> AuthenticationFailed { get; set; } = notification => Task.FromResult(0);
    }
}

namespace Microsoft.Owin.Security.WsFederation
{
    public class WsFederationAuthenticationOptions : AuthenticationOptions
    {
        public WsFederationAuthenticationOptions() : this("Federation") { }

        public WsFederationAuthenticationOptions(string authenticationType) : base(authenticationType)
        {
            Caption = "WsFederation";
        }

        public string SignInAsAuthenticationType { get; set; }
        public string MetadataAddress { get; set; }
        public string Wtrealm { get; set; }
        public PathString CallbackPath { get; set; }
    }
}

namespace Microsoft.Owin.Security.MicrosoftAccount
{
    public class MicrosoftAccountAuthenticationOptions : AuthenticationOptions
    {
        public MicrosoftAccountAuthenticationOptions() : base("Microsoft")
        {
            Caption = "Microsoft";
            CallbackPath = new PathString("/signin-microsoft");
        }

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string SignInAsAuthenticationType { get; set; }
        public PathString CallbackPath { get; set; }
        public IList<string> Scope { get; } = new List<string>();
        public MicrosoftAccountAuthenticationProvider Provider { get; set; }
    }

    public class MicrosoftAccountAuthenticationProvider
    {
        public Func<MicrosoftAccountAuthenticatedContext, Task> OnAuthenticated { get; set; } = context => Task.FromResult(0);
    }

    public class MicrosoftAccountAuthenticatedContext : BaseContext
    {
        public MicrosoftAccountAuthenticatedContext(IOwinContext context, ClaimsIdentity identity) : base(context)
        {
            Identity = identity;
        }

        public ClaimsIdentity Identity { get; set; }
    }
}

namespace Owin.Security.Providers.Salesforce
{
    public class SalesforceAuthenticationOptions : AuthenticationOptions
    {
        public class SalesforceAuthenticationEndpoints
        {
            public string AuthorizationEndpoint { get; set; }
            public string TokenEndpoint { get; set; }
        }

        public SalesforceAuthenticationOptions() : base("Salesforce")
        {
            Caption = "Salesforce";
            CallbackPath = new PathString("/signin-salesforce");
            Scope = new List<string> { "id" };
        }

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string SignInAsAuthenticationType { get; set; }
        public PathString CallbackPath { get; set; }
        public IList<string> Scope { get; set; }
        public SalesforceAuthenticationEndpoints Endpoints { get; set; }
        public SalesforceAuthenticationProvider Provider { get; set; }
    }

    public class SalesforceAuthenticationProvider
    {
        public Func<SalesforceAuthenticatedContext, Task> OnAuthenticated { get; set; } = context => Task.FromResult(0);
    }

    public class SalesforceAuthenticatedContext : BaseContext
    {
        public SalesforceAuthenticatedContext(IOwinContext context, ClaimsIdentity identity, string userName) : base(context)
        {
            Identity = identity;
            UserName = userName;
        }

        public ClaimsIdentity Identity { get; set; }
        public string UserName { get; }
    }

    public static class SalesforceAuthenticationExtensions
    {
        public static IAppBuilder UseSalesforceAuthentication(this IAppBuilder app, SalesforceAuthenticationOptions options)
        {
            options.SignInAsAuthenticationType = PlainAuthentication.SignInAs(app, options.SignInAsAuthenticationType);
            return PlainAuthentication.UsePlain(app, options, options.CallbackPath.Value);
        }
    }
}

namespace Owin.Security.CAS
{
    public class CasAuthenticationOptions : AuthenticationOptions
    {
        public CasAuthenticationOptions() : base("CAS")
        {
            Caption = "CAS";
            CallbackPath = new PathString("/signin-cas");
        }

        public string CasServerUrlBase { get; set; }
        public string SignInAsAuthenticationType { get; set; }
        public PathString CallbackPath { get; set; }
    }

    public static class CasAuthenticationExtensions
    {
        public static IAppBuilder UseCasAuthentication(this IAppBuilder app, CasAuthenticationOptions options)
        {
            options.SignInAsAuthenticationType = PlainAuthentication.SignInAs(app, options.SignInAsAuthenticationType);
            return PlainAuthentication.UsePlain(app, options, options.CallbackPath.Value);
        }
    }
}

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        /// <summary>Registered only: with no login path, no challenge is the cookies' to answer.</summary>
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options) =>
            app.Use(new Func<AppFunc, AppFunc>(next => environment =>
            {
                // Nothing else is done here. No cookie is read or written and no user is set.
                // Katana's cookie middleware in Active mode reads its cookie into the request's
                // user and writes one on sign-in.
                SecurityKeys.Describe(environment, options.Description);
                return next(environment);
            }));
    }

    public static class OpenIdConnectAuthenticationExtensions
    {
        /// <summary>
        /// A challenge redirects to the authority's authorize endpoint, as the middleware does: the options' client id,
        /// redirect uri, response type and scope, a nonce (also kept in an "OpenIdConnect.nonce." cookie) and a state,
        /// the answer posted back (form_post); the RedirectToIdentityProvider notification may change or answer it.
        /// The answer coming back to the redirect uri is plain (see the file's top).
        /// </summary>
        public static IAppBuilder UseOpenIdConnectAuthentication(this IAppBuilder app, OpenIdConnectAuthenticationOptions options)
        {
            options.SignInAsAuthenticationType = PlainAuthentication.SignInAs(app, options.SignInAsAuthenticationType);
            return PlainAuthentication.UsePlain(app, options, PlainAuthentication.PathOf(options.RedirectUri), async environment =>
            {
                var context = new OwinContext(environment);
                string nonce = Guid.NewGuid().ToString("N");
                // The authorize endpoint is built from Authority plus "/connect/authorize", while
                // Katana reads it from the authority's discovery document. The state is a fresh
                // random value, so the challenge's AuthenticationProperties, such as its
                // RedirectUri, travel nowhere. Katana puts them into the state in protected form.
                var notification = new RedirectToIdentityProviderNotification<OpenIdConnectMessage, OpenIdConnectAuthenticationOptions>(context, options)
                {
                    ProtocolMessage = new OpenIdConnectMessage
                    {
                        IssuerAddress = options.Authority.TrimEnd('/') + "/connect/authorize",
                        RequestType = OpenIdConnectRequestType.Authentication,
                        ClientId = options.ClientId,
                        RedirectUri = options.RedirectUri,
                        ResponseType = options.ResponseType,
                        ResponseMode = OpenIdConnectResponseMode.FormPost,
                        Scope = options.Scope,
                        Nonce = nonce,
                        State = Guid.NewGuid().ToString("N"),
                    }
                };
                await options.Notifications.RedirectToIdentityProvider(notification);
                if (notification.HandledResponse)
                    return;
                ((IDictionary<string, string[]>)environment["owin.ResponseHeaders"])["Set-Cookie"] = new[] { "OpenIdConnect.nonce." + nonce + "=N; path=/; HttpOnly" };
                context.Response.Redirect(notification.ProtocolMessage.CreateAuthenticationRequestUrl());
            });
        }
    }

    public static class WsFederationAuthenticationExtensions
    {
        public static IAppBuilder UseWsFederationAuthentication(this IAppBuilder app, WsFederationAuthenticationOptions options)
        {
            options.SignInAsAuthenticationType = PlainAuthentication.SignInAs(app, options.SignInAsAuthenticationType);
            return PlainAuthentication.UsePlain(app, options, options.CallbackPath.Value);
        }
    }

    public static class MicrosoftAccountAuthenticationExtensions
    {
        public static IAppBuilder UseMicrosoftAccountAuthentication(this IAppBuilder app, MicrosoftAccountAuthenticationOptions options)
        {
            options.SignInAsAuthenticationType = PlainAuthentication.SignInAs(app, options.SignInAsAuthenticationType);
            return PlainAuthentication.UsePlain(app, options, options.CallbackPath.Value);
        }
    }
}
