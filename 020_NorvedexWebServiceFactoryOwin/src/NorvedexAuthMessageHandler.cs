/*
 * Message handler that checks the Authorization header before the request reaches the rest of the
 * pipeline. Bearer and JalririoToken parameters are validated as tokens by the UAS client, while
 * JalririoBasic parameters are split into login and password and validated with the configured
 * client credentials. A non-OK validation response ends the request with 401. An OK response has
 * its JSON body turned into claims, and the resulting principal is set on the thread and on the
 * OWIN request. Requests with no header or another scheme go on unchanged.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security.Claims;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;
    using Norvedex.WebServiceFactory.Extensions.Core;
    using Norvedex.WebServiceFactory.Models;
    using Microsoft.Owin;
    using Newtonsoft.Json;
    using UAS.Client;

    public class NorvedexAuthMessageHandler : DelegatingHandler
    {
        private readonly IUasClient _uasClient;
        /// <summary>
        /// Authentication settings resolved from PluginContainer when the handler is constructed;
        /// they supply the client id, secret and scope for JalririoBasic.
        /// </summary>
        private readonly AuthenticationInformationElement _config = PluginContainer.GetService<ConfigurationElement>().WebServicesElement.AuthenticationInformation;

        public NorvedexAuthMessageHandler(IUasClient uasClient)
        {
            _uasClient = uasClient;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Headers.Authorization == null)
            {
                return base.SendAsync(request, cancellationToken);
            }

            Task<HttpResponseMessage> response;

            // Scheme matching is case-sensitive, so "bearer" falls to the default branch and
            // passes through unauthenticated.
            switch (request.Headers.Authorization.Scheme)
            {
                case "Bearer":
                    response = _uasClient.ValidateBearerToken(request.Headers.Authorization.Parameter);
                    break;

                case "JalririoBasic":
                    response = ValidateJalririoBasic(request.Headers.Authorization.Parameter);
                    break;

                case "JalririoToken":
                    response = _uasClient.ValidateBearerToken(request.Headers.Authorization.Parameter);
                    break;

                default:
                    return base.SendAsync(request, cancellationToken);
            }

            // Result blocks until validation finishes; the validation's reason phrase becomes the
            // 401 message.
            if (response.Result.StatusCode != HttpStatusCode.OK)
            {
                return Task.FromResult(request.CreateErrorResponse(HttpStatusCode.Unauthorized, response.Result.ReasonPhrase));
            }

            var principal = new ClaimsPrincipal(GetClaimsIdentity(response.Result, request.Headers.Authorization.Scheme));
            PutPrincipal(principal, request);

            return base.SendAsync(request, cancellationToken);
        }

        private Task<HttpResponseMessage> ValidateJalririoBasic(
            string parameter)
        {
            var clientId = this._config.ClientId;
            var clientSecret = this._config.ClientSecret;
            var scope = this._config.Scope;

            // Splits at the first colon only, so "ann:pa:ss" gives login "ann" and password
            // "pa:ss"; a parameter without a colon throws instead of returning 401.
            var credentials = (parameter ?? string.Empty).Split(new [] { ':' }, 2);
            if (credentials.Length != 2)
            {
                throw new ArgumentException(
                    "Jalririo login and passwords must be formated as follow: login:password");
            }

            var login = credentials[0];
            var password = credentials[1];

            return this._uasClient.ValidateJalririoBasic(clientId, clientSecret, scope, login, password);
        }

        private ClaimsIdentity GetClaimsIdentity(HttpResponseMessage response, string authorizationScheme)
        {
            var claims = new List<Claim>();
            var content = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.Content.ReadAsStringAsync().Result);
            foreach (var item in content)
            {
                // Arrays arrive as enumerable values and yield one claim per element, so "scope":
                // ["read","write"] gives two scope claims; scalars, including strings, give a
                // single claim.
                var values = item.Value as IEnumerable<object>;

                if (values == null)
                {
                    claims.Add(new Claim(item.Key, Convert.ToString(item.Value)));
                }
                else
                {
                    claims.AddRange(values.Select(value => new Claim(item.Key, Convert.ToString(value))));
                }
            }

            // The header scheme becomes the authentication type, which makes the identity report
            // itself as authenticated.
            return new ClaimsIdentity(claims, authorizationScheme);
        }

        private void PutPrincipal(IPrincipal principal, HttpRequestMessage message)
        {
            Thread.CurrentPrincipal = principal;
            IOwinContext owinContext = message.GetOwinContext();
            if (owinContext != null)
            {
                owinContext.Request.User = principal;
            }
        }
    }
}
