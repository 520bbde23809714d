using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Newtonsoft.Json;
using Norvedex.UAS.Owin.Security.Windows.Models;
using Norvedex.UAS.Owin.Security.Windows.Provider;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;
using AuthenticateDelegate = System.Func<string[], System.Action<System.Security.Principal.IIdentity, System.Collections.Generic.IDictionary<string, string>, System.Collections.Generic.IDictionary<string, object>, object>, object, System.Threading.Tasks.Task>;

namespace Norvedex.UAS.Owin.Security.Windows
{
    /// <summary>
    /// A challenge to the middleware's authentication type sends the browser to the Windows sign-in service's
    /// api/connect with the callback address (redirect_uri) and a state carrying the sign-in's properties. The
    /// service, which knows the browser's Windows user, sends it back to the callback path with a code (or
    /// error=access_denied). There the code is exchanged at the service's api/token for the user's
    /// WindowsUserInfo, issued for that same state, whose claims make the identity: the provider's
    /// OnAuthenticated sees it, it is signed in as the sign-in type (the request's user) and the browser goes on
    /// to the address of the properties (with error=access_denied when no user was signed in).
    /// </summary>
    internal class WindowsAuthenticationMiddleware
    {
        private static readonly HttpClient Http = new HttpClient();

        private readonly AppFunc _next;
        private readonly WindowsAuthenticationOptions _options;

        public WindowsAuthenticationMiddleware(AppFunc next, WindowsAuthenticationOptions options)
        {
            _next = next;
            _options = options;
        }

        public async Task Invoke(IDictionary<string, object> environment)
        {
            Describe(environment);
            var context = new OwinContext(environment);
            if (string.Equals((string)environment["owin.RequestPath"], _options.CallbackPath.Value, StringComparison.OrdinalIgnoreCase)
                && await ReturnAsync(context, environment))
                return;

            await _next(environment);

            if ((int)environment["owin.ResponseStatusCode"] == 401
                && environment.TryGetValue("security.Challenge", out var value) && value is Tuple<string[], IDictionary<string, string>> challenge
                && challenge.Item1.Contains(_options.AuthenticationType, StringComparer.Ordinal))
            {
                var properties = new AuthenticationProperties(challenge.Item2);
                if (properties.RedirectUri == null)
                    properties.RedirectUri = context.Request.Uri.ToString();
                context.Response.Redirect(_options.ServerUrl.TrimEnd('/') + "/api/connect?redirect_uri=" + Uri.EscapeDataString(CallbackUrl(context, environment))
                    + "&state=" + Uri.EscapeDataString(Protect(properties)));
            }
        }

        /// <summary>Lists the middleware (type and caption) to the request's authentication manager.</summary>
        private void Describe(IDictionary<string, object> environment)
        {
            var chained = environment.TryGetValue("security.Authenticate", out var previous) ? previous as AuthenticateDelegate : null;
            environment["security.Authenticate"] = new AuthenticateDelegate(async (types, callback, state) =>
            {
                if (types == null) callback(null, null, _options.Description.Properties, state);
                if (chained != null) await chained(types, callback, state);
            });
        }

        /// <summary>The service's answer on the callback path; false when the request goes on down the pipeline.</summary>
        private async Task<bool> ReturnAsync(IOwinContext context, IDictionary<string, object> environment)
        {
            string state = context.Request.Query["state"], code = context.Request.Query["code"];
            var properties = Unprotect(state);
            if (properties == null)
            {
                // Invalid return state, unable to redirect.
                environment["owin.ResponseStatusCode"] = 500;
                return true;
            }

            var userInfo = context.Request.Query["error"] == null && !string.IsNullOrEmpty(code)
                ? await ExchangeAsync(code, CallbackUrl(context, environment))
                : null;
            var identity = userInfo != null && userInfo.State == state ? Identity(userInfo) : null;
            var authenticated = new WindowsAuthenticatedContext(context, userInfo, identity, properties);
            if (identity != null)
                await _options.Provider.OnAuthenticated(authenticated);

            if (authenticated.Identity != null)
            {
                var grant = _options.SignInAsAuthenticationType == null || authenticated.Identity.AuthenticationType == _options.SignInAsAuthenticationType
                    ? authenticated.Identity
                    : new ClaimsIdentity(authenticated.Identity.Claims, _options.SignInAsAuthenticationType, authenticated.Identity.NameClaimType, authenticated.Identity.RoleClaimType);
                context.Authentication.User = new ClaimsPrincipal(grant);
            }

            string redirect = authenticated.Properties.RedirectUri;
            if (redirect == null)
                return false;
            if (authenticated.Identity == null)
                redirect += (redirect.Contains("?") ? "&" : "?") + "error=access_denied";
            context.Response.Redirect(redirect);
            return true;
        }

        /// <summary>The user the code stands for, from the service's token endpoint; null when it gives none.</summary>
        private async Task<WindowsUserInfo> ExchangeAsync(string code, string callbackUrl)
        {
            try
            {
                using (var response = await Http.PostAsync(_options.ServerUrl.TrimEnd('/') + "/api/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code",
                    ["code"] = code,
                    ["redirect_uri"] = callbackUrl,
                    ["client_id"] = _options.ClientId,
                    ["client_secret"] = _options.ClientSecret,
                })))
                {
                    return response.IsSuccessStatusCode
                        ? JsonConvert.DeserializeObject<WindowsUserInfo>(await response.Content.ReadAsStringAsync())
                        : null;
                }
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        private ClaimsIdentity Identity(WindowsUserInfo userInfo)
        {
            string issuer = _options.AuthenticationType;
            var identity = new ClaimsIdentity(_options.AuthenticationType, ClaimTypes.Name, ClaimTypes.Role);
            void Add(string type, string value)
            {
                if (!string.IsNullOrEmpty(value)) identity.AddClaim(new Claim(type, value, ClaimValueTypes.String, issuer));
            }
            Add(ClaimTypes.NameIdentifier, userInfo.Subject);
            Add(ClaimTypes.Name, userInfo.Subject);
            Add(ClaimTypes.Email, userInfo.EmailAddress);
            Add(ClaimTypes.GivenName, userInfo.GivenName);
            Add(ClaimTypes.Surname, userInfo.Surname);
            foreach (var group in userInfo.WindowsPrincipalGroup ?? Enumerable.Empty<string>())
                Add(ClaimTypes.Role, group);
            return identity;
        }

        private string CallbackUrl(IOwinContext context, IDictionary<string, object> environment) =>
            context.Request.Uri.GetLeftPart(UriPartial.Authority) + (string)environment["owin.RequestPathBase"] + _options.CallbackPath.Value;

        /// <summary>The properties as the state: their JSON, base64url-encoded (it goes through the service's redirect as is).</summary>
        private static string Protect(AuthenticationProperties properties) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(properties.Dictionary))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static AuthenticationProperties Unprotect(string state)
        {
            if (string.IsNullOrEmpty(state))
                return null;
            try
            {
                string base64 = state.Replace('-', '+').Replace('_', '/');
                var dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(
                    Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='))));
                return dictionary == null ? null : new AuthenticationProperties(dictionary);
            }
            catch (Exception e) when (e is FormatException || e is JsonException)
            {
                return null;
            }
        }
    }
}
