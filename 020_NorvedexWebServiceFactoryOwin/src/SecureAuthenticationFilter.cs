/*
 * Web API authentication filter that turns Basic or Bearer credentials into a claims principal by
 * calling the authentication server whose URL comes from configuration. Basic credentials are
 * exchanged for an access token through the resource-owner password grant, and Bearer tokens are
 * checked against the token validation endpoint. In both cases the userinfo endpoint supplies the
 * claims, token and expiry claims are added, and the request's Authorization header is rewritten
 * as Bearer. Each failure sets ErrorResult, and ChallengeAsync adds a Basic challenge to
 * unauthorized responses.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Security.Claims;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http.Filters;
    using Extensions.Core;
    using IdentityModel.Client;
    using Interfaces;
    using Newtonsoft.Json;
    using ConfigurationElement = Models.ConfigurationElement;
    using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;

    public class SecureAuthenticationFilter : ActionFilterAttribute, IAuthenticationFilter
    {
        private readonly string _uasUrl;

        /// <summary>
        /// Sent as the requested scopes in both the password grant and the token validation query.
        /// </summary>
        public string Scopes { get; set; }

        public SecureAuthenticationFilter()
        {
            IServiceProvider serviceProvider = PluginContainer.GetService<IServiceProvider>();
            _uasUrl = serviceProvider.GetConfiguration<ConfigurationElement>().WebServicesElement.AuthenticationInformation.AuthenticationServerUrl;
        }

        public async Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            HttpRequestMessage request = context.Request;
            AuthenticationHeaderValue authorization = request.Headers.Authorization;

            // With no header the context gets neither a principal nor an error, so other filters
            // or authorization decide the outcome.
            if (authorization == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(authorization.Parameter))
            {
                context.ErrorResult = new AuthenticationFailureResult("Missing credentials", request);
                return;
            }

            switch (authorization.Scheme)
            {
                case "Basic":
                    await AuthenticateBasic(context, authorization, request);
                    break;
                case "Bearer":
                    await AuthenticateBearer(context, authorization, request);
                    break;
                default:
                    // Scheme comparison is case-sensitive, so "basic" is rejected here as
                    // unsupported.
                    context.ErrorResult = new AuthenticationFailureResult("Insupported scheme", request);
                    break;
            }
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            var challenge = new AuthenticationHeaderValue("Basic");
            // Wraps whatever result is already set; AddChallengeOnUnauthorizedResult adds the
            // Basic challenge only if the final response is 401.
            context.Result = new AddChallengeOnUnauthorizedResult(challenge, context.Result);
            return Task.FromResult(0);
        }

        private async Task AuthenticateBearer(HttpAuthenticationContext context, AuthenticationHeaderValue authorization, HttpRequestMessage request)
        {
            string token = authorization.Parameter;

            if (string.IsNullOrEmpty(token))
            {
                context.ErrorResult = new AuthenticationFailureResult("Invalid token", request);
                return;
            }

            string uasUrl = _uasUrl.TrimEnd('/') + "/connect/accesstokenvalidation";
            string uasInfoUrl = _uasUrl.TrimEnd('/') + "/connect/userinfo";

            using (var client = new HttpClient())
            {
                var url = uasUrl + "?token=" + token + "&expectedScopes=" + Scopes;

                // The HTTP status is not checked; the body alone decides, and a non-empty Message
                // in it counts as a validation failure.
                string responseString = await (await client.GetAsync(url)).Content.ReadAsStringAsync();

                ValidationTokenResponse response = JsonConvert.DeserializeObject<ValidationTokenResponse>(responseString);

                if (!string.IsNullOrEmpty(response.Message))
                {
                    context.ErrorResult = new AuthenticationFailureResult(response.Message, request);
                    return;
                }

                using (var userInfo = new UserInfoClient(uasInfoUrl))
                {
                    var userInfoResponse = await userInfo.GetAsync(token);
                    var claimsIdentity = new ClaimsIdentity(userInfoResponse.Claims);
                    claimsIdentity.AddClaim(new Claim("access_token", token));
                    // ExpireAt is read as Unix seconds, so "3600" gives one hour after midnight of
                    // 1970-01-01 UTC; a non-numeric or missing value makes long.Parse throw.
                    claimsIdentity.AddClaim(new Claim("expires_at", new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(long.Parse(response.ExpireAt, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture)));
                    claimsIdentity.AddClaim(new Claim("app_specific", "some data"));
                    context.Principal = new ClaimsPrincipal(claimsIdentity);
                    // Rewriting the header as Bearer gives later stages the token in the same form
                    // the Basic path produces.
                    context.Request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
            }
        }


        private async Task AuthenticateBasic(HttpAuthenticationContext context, AuthenticationHeaderValue authorization, HttpRequestMessage request)
        {
            Tuple<string, string> userNameAndPasword = ExtractUserNameAndPassword(authorization.Parameter);

            // Null means the decoded text had no colon.
            if (userNameAndPasword == null)
            {
                context.ErrorResult = new AuthenticationFailureResult("001 - Invalid credentials or account locked. Please contact your administrator.", request);
                return;
            }

            string userName = userNameAndPasword.Item1;
            string password = userNameAndPasword.Item2;

            if (context.Request.Headers.Authorization.Scheme == "Basic")
            {
                string uasUrl = _uasUrl.TrimEnd('/') + "/connect/token";
                string uasInfoUrl = _uasUrl.TrimEnd('/') + "/connect/userinfo";
                // The route must carry an environmentId value, which is forwarded to the token
                // endpoint as an extra form field; a missing value throws here.
                string environmentId = context.ActionContext.RequestContext.RouteData.Values["environmentId"].ToString();
                string clientId = ConfigurationManager.AppSettings["ClientId"];
                string clientSecret = ConfigurationManager.AppSettings["ClientSecret"];

                // The client id and secret come from appSettings rather than the authentication
                // element, and they are posted in the form body.
                using (var client = new TokenClient(uasUrl, clientId, clientSecret, null, AuthenticationStyle.PostValues))
                {
                    var result = await client.RequestResourceOwnerPasswordAsync(userName, password, Scopes, new Dictionary<string, string> { { "environmentId", environmentId } });

                    if (result.IsError)
                    {
                        context.ErrorResult = new AuthenticationFailureResult(result.Error, request);
                        return;
                    }

                    using (var userInfo = new UserInfoClient(uasInfoUrl))
                    {
                        var userInfoResponse = await userInfo.GetAsync(result.AccessToken);
                        var claimsIdentity = new ClaimsIdentity(userInfoResponse.Claims);
                        // The id_token claim is added only when the server returned an identity
                        // token.
                        if (!string.IsNullOrEmpty(result.IdentityToken))
                        {
                            claimsIdentity.AddClaim(new Claim("id_token", result.IdentityToken));
                        }
                        claimsIdentity.AddClaim(new Claim("access_token", result.AccessToken));
                        // Expiry is the local time now plus ExpiresIn seconds, formatted with the
                        // current culture, unlike the Bearer path's UTC Unix conversion.
                        claimsIdentity.AddClaim(new Claim("expires_at", DateTimeOffset.Now.AddSeconds(result.ExpiresIn).ToString()));
                        claimsIdentity.AddClaim(new Claim("app_specific", "some data"));
                        context.Principal = new ClaimsPrincipal(claimsIdentity);
                        context.Request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", result.AccessToken);
                    }
                }
            }
        }

        private static Tuple<string, string> ExtractUserNameAndPassword(string parameter)
        {
            // Decodes Base64 as UTF-8 and splits at the first colon, so "user:pa:ss" keeps "pa:ss"
            // as the password; invalid Base64 throws FormatException.
            string[] credentials = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(parameter)).Split(new[] { ':' }, 2);

            if (credentials.Length < 2)
            {
                return null;
            }

            return new Tuple<string, string>(credentials[0], credentials[1]);
        }
    }
}
