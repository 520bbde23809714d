/*
 * Authorizes Web API requests in two stages. A request whose path, taken whole or relative to the
 * virtual path root, falls under one of the configured anonymous prefixes passes at once.
 * Otherwise the OWIN user must be authenticated and carry at least one claim with a non-empty
 * value, and, when scopes were given, must hold at least one of them among its scope claims. A
 * refused authenticated user gets 403 with an insufficient_scope challenge, and anyone else gets
 * 401.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security.Claims;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.Controllers;
    using Extensions.Core;
    using Norvedex.WebServiceFactory.Models;
    using Microsoft.Owin.Security;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class HasScopeAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// The configuration is read once for the type, at first use; entries are separated by '|'
        /// or ';', and IsAnonymousPath ignores empty entries.
        /// </summary>
        private static readonly string[] AllowedRessourcesUrl = PluginContainer.GetService<ConfigurationElement>().WebServicesElement.AuthenticationInformation.AllowedAnonymousUrl.Split('|', ';');

        public static string ScopeClaimType { get; set; } = "scope";
        
        private readonly string[] _scopes;

        public HasScopeAttribute()
        {
        }

        public HasScopeAttribute(params string[] scopes)
        {
            if (scopes == null)
            {
                throw new ArgumentNullException(nameof(scopes));
            }

            _scopes = scopes;
        }

        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            string url = actionContext.Request.RequestUri.AbsolutePath;
            string virtualPathRoot = actionContext.RequestContext?.VirtualPathRoot ?? "/";
            // Example: root /app and path /app/api/health give relativeUrl /api/health; a root of
            // "/" has length 1 and leaves the path unchanged.
            string relativeUrl = virtualPathRoot.Length > 1 && url.StartsWith(virtualPathRoot, StringComparison.OrdinalIgnoreCase)
                                     ? url.Substring(virtualPathRoot.Length)
                                     : url;
            if (AllowedRessourcesUrl.Any(anonymousUrl => IsAnonymousPath(url, anonymousUrl) || IsAnonymousPath(relativeUrl, anonymousUrl)))
            {
                return true;
            }

            var identity = HttpContext.Current.GetOwinContext().Authentication.User.Identity;

            if (identity == null)
            {
                return false;
            }

            var principal = new ClaimsPrincipal(identity);
            // The copy's authentication type is the non-empty "password", so its IsAuthenticated
            // is true, and the test below turns on whether any claim has a non-empty value.
            var id = new ClaimsIdentity(principal.Claims, "password");

            if (!id.IsAuthenticated || !id.Claims.Any(c => !string.IsNullOrEmpty(c.Value)))
            {
                return false;
            }

            var grantedScopes = principal.FindAll("scope")
                                         .Select(c => c.Value).ToList();
            // A parameterless attribute or an empty scope list requires only authentication;
            // otherwise one case-insensitive match is enough, e.g. required "read" against granted
            // "READ".
            return _scopes == null || !_scopes.Any()
                   || _scopes.Any(scope => grantedScopes.Contains(scope, StringComparer.OrdinalIgnoreCase));
        }

        private static bool IsAnonymousPath(string path, string anonymousUrl)
        {
            // Slashes are trimmed at both ends so "/api/" and "api" compare alike; the prefix +
            // "/" test keeps "api" from matching "apiv2".
            string prefix = (anonymousUrl ?? string.Empty).Trim().Trim('/');
            if (prefix.Length == 0)
            {
                return false;
            }

            string candidate = (path ?? string.Empty).Trim('/');
            return candidate.Equals(prefix, StringComparison.OrdinalIgnoreCase)
                   || candidate.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase);
        }

        protected override void HandleUnauthorizedRequest(HttpActionContext actionContext)
        {
            HttpResponseMessage response;

            var identity = HttpContext.Current.GetOwinContext().Authentication.User.Identity;

            if (identity != null && identity.IsAuthenticated)
            {
                response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, "insufficient_scope");
                response.Headers.Add("WWW-Authenticate", "Bearer error=\"insufficient_scope\"");
            }
            else
            {
                response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Unauthorized");
            }

            actionContext.Response = response;
        }
    }
}
