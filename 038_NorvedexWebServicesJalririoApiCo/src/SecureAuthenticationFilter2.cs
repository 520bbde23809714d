/*
 * Web API authentication filter that turns an Authorization header into a ClaimsPrincipal by
 * calling an identity server, whose base URL comes from service configuration. AuthenticateAsync
 * branches on the scheme. Basic credentials are exchanged at the server's token endpoint for an
 * access token through the resource owner password grant. A Bearer token is checked at a
 * validation endpoint. Both paths then load user-info claims, add token and expiry claims, set
 * context.Principal and leave a Bearer header on the request. Rejections set context.ErrorResult
 * rather than throwing, and ChallengeAsync attaches a Basic challenge to the result.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using System.Net.Http.Formatting;
using System.Collections.Generic;
using System.Globalization;
using IdentityModel.Client;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Configuration;
using Norvedex.WebServiceFactory.Owin;
using Newtonsoft.Json;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;
using ConfigurationElement = Norvedex.WebServiceFactory.Models.ConfigurationElement;

namespace Norvedex.WebServices.JalririoApi.Controllers
{
    public class SecureAuthenticationFilter2 : ActionFilterAttribute, IAuthenticationFilter
    {
        /// <summary>
        /// Base URL of the identity server; every endpoint is built by trimming trailing slashes
        /// and appending a path such as "/connect/token".
        /// </summary>
        private readonly string _uasUrl;

        /// <summary>
        ///  Identity Server claim scopes
        /// </summary>
        public string Scopes { get; set; }

        public SecureAuthenticationFilter2()
        {
            var provider = PluginContainer.GetService<IServiceProvider>();
            _uasUrl = provider.GetConfiguration<ConfigurationElement>().WebServicesElement.AuthenticationInformation.AuthenticationServerUrl;
        }

        public async Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            var request = context.Request;
            var authorization = request.Headers.Authorization;

            // A missing header or empty parameter fails before the scheme is examined, so both
            // helpers receive a non-empty parameter.
            if (authorization == null || string.IsNullOrEmpty(authorization.Parameter))
            {
                context.ErrorResult = new AuthenticationFailureResult("Missing credentials", request);
                return;
            }

            // A C# string switch is case-sensitive, so "basic" or "bearer" falls through to the
            // default failure.
            switch (authorization.Scheme)
            {

                case "Basic":
                    {
                        await AuthenticateBasic(context, authorization, request);
                        break;
                    }
                case "Bearer":
                    {
                        await AuthenticateBearer(context, authorization, request);
                        break;
                    }
                default:
                    {
                        context.ErrorResult = new AuthenticationFailureResult("Insupported scheme", request);
                        break;
                    }
            }
        }

        private async Task AuthenticateBearer(HttpAuthenticationContext context, AuthenticationHeaderValue authorization, HttpRequestMessage request)
        {
            var token = authorization.Parameter;

            // AuthenticateAsync already rejects an empty parameter, so this only matters if the
            // method is called another way.
            if (string.IsNullOrEmpty(token))
            {
                context.ErrorResult = new AuthenticationFailureResult("Invalid token", request);
                return;
            }

            var validationUrl = $"{_uasUrl.TrimEnd('/')}/connect/accesstokenvalidation";
            var uasInfoUrl = $"{_uasUrl.TrimEnd('/')}/connect/userinfo";
            var scopes = Scopes;
            using (var httpClient = new HttpClient())
            {
                // The token is URL-escaped, but Scopes is inserted as is; GetStringAsync throws on
                // a non-success status instead of setting ErrorResult.
                var validationData = await httpClient.GetStringAsync($"{validationUrl}?token={Uri.EscapeDataString(token)}&expectedScopes={scopes}");
                var validationResult = JsonConvert.DeserializeObject<ValidationTokenResponse>(validationData);
                // Any non-empty Message counts as rejection and is passed through as the failure
                // text.
                if (!string.IsNullOrEmpty(validationResult.Message))
                {
                    context.ErrorResult =
                        new AuthenticationFailureResult(validationResult.Message, request);
                    return;
                }

                using (var userInfoClient = new UserInfoClient(uasInfoUrl))
                {
                    var userInfoResponse = await userInfoClient.GetAsync(token);
                    var claims = new ClaimsIdentity(userInfoResponse.Claims);
                    claims.AddClaim(new Claim("access_token", token));
                    // ExpireAt is read as Unix seconds, so "60" becomes 1970-01-01 00:01:00 UTC,
                    // formatted with the invariant culture; a null or non-numeric value makes
                    // long.Parse throw.
                    claims.AddClaim(new Claim("expires_at", new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(long.Parse(validationResult.ExpireAt, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture)));
                    claims.AddClaim(new Claim("app_specific", "some data"));
                    context.Principal = new ClaimsPrincipal(claims);
                    // Rewriting the header in Bearer form lets controllers read the token the same
                    // way whichever scheme was used.
                    context.Request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
            }
        }

        private async Task AuthenticateBasic(HttpAuthenticationContext context, AuthenticationHeaderValue authorization, HttpRequestMessage request)
        {
            // The parameter is Base64 of "user:password", decoded as UTF-8; invalid Base64 makes
            // FromBase64String throw FormatException.
            var credentials = ExtractUserNameAndPassword(Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Parameter)));

            // Null comes back only when the decoded text has no colon.
            if (credentials == null)
            {
                context.ErrorResult = new AuthenticationFailureResult("Invalid credentials or account locked. Please contact your administrator.", request);
                return;
            }

            var username = credentials.Item1;
            var password = credentials.Item2;

            // Always true when reached through the "Basic" case of AuthenticateAsync.
            if (context.Request.Headers.Authorization.Scheme == "Basic")
            {
                var tokenUrl = $"{_uasUrl.TrimEnd('/')}/connect/token";
                var uasInfoUrl = $"{_uasUrl.TrimEnd('/')}/connect/userinfo";
                // The route must carry an "environmentId" value, otherwise this line throws.
                var environmentId = context.ActionContext.RequestContext.RouteData.Values["environmentId"].ToString();
                var clInfoSection = ConfigurationManager.AppSettings;
                // The client id and secret come from the appSettings keys "ClientId" and
                // "ClientSecret" and are posted in the form body (PostValues).
                var clientId = clInfoSection["ClientId"];
                var clientSecret = clInfoSection["ClientSecret"];

                var scopes = Scopes;
                using (var tokenClient = new TokenClient(tokenUrl, clientId, clientSecret, null, AuthenticationStyle.PostValues))
                {
                    // environmentId travels as an extra form field alongside the password grant.
                    var extra = new Dictionary<string, string>
                    {
                        {"environmentId", environmentId },
                    };

                    var result = await tokenClient.RequestResourceOwnerPasswordAsync(username, password, scopes, extra);
                    // A token endpoint error ends authentication, with the server's error string
                    // as the failure message.
                    if (result.IsError)
                    {
                        context.ErrorResult = new AuthenticationFailureResult(result.Error, request);
                        return;
                    }


                    using (var userInfoClient = new UserInfoClient(uasInfoUrl))
                    {
                        var userInfoResponse = await userInfoClient.GetAsync(result.AccessToken);
                        var claims = new ClaimsIdentity(userInfoResponse.Claims);
                        // The id_token claim is added only when the server returned one.
                        if (!string.IsNullOrEmpty(result.IdentityToken))
                        {
                            claims.AddClaim(new Claim("id_token", result.IdentityToken));
                        }
                        claims.AddClaim(new Claim("access_token", result.AccessToken));
                        // Unlike the Bearer path, the expiry here is local now plus ExpiresIn
                        // seconds (3600 gives one hour ahead), formatted with the current culture.
                        claims.AddClaim(new Claim("expires_at", DateTimeOffset.Now.AddSeconds(result.ExpiresIn).ToString()));
                        claims.AddClaim(new Claim("app_specific", "some data"));
                        context.Principal = new ClaimsPrincipal(claims);

                        // hold oauth2 token in a request to use it in a controller
                        context.Request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", result.AccessToken);
                    }
                }
            }
        }

        private static Tuple<string, string> ExtractUserNameAndPassword(string parameter)
        {
            // The limit of 2 splits only at the first colon, so "user:pa:ss" gives "user" and
            // "pa:ss".
            var credentials = parameter.Split(new[] { ':' }, 2);
            if (credentials.Length < 2)
            {
                return null;
            }

            var username = credentials[0];
            var password = credentials[1];

            return new Tuple<string, string>(username, password);
        }

        /// <summary>
        /// Wraps whatever result the pipeline produced, together with a Basic challenge; no Bearer
        /// challenge is offered.
        /// </summary>
        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            var challenge = new AuthenticationHeaderValue("Basic");
            context.Result = new AddChallengeOnUnauthorizedResult(challenge, context.Result);
            // No asynchronous work is done, so an already completed task is returned.
            return Task.FromResult(0);
        }
    }
}
