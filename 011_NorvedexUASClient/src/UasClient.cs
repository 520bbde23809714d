/*
 * Wraps one HttpClient bound to a base address and sends OAuth2/OpenID Connect requests to fixed
 * paths under it: token grants, refresh, token validation, userinfo and discovery. Each token call
 * builds a form dictionary and then either posts it and returns the raw response, or passes it to
 * DeserializeResponse. That helper requires a success status and parses the body into
 * TokenResponse. The environment id given at construction is added to the form of every grant
 * except refresh. The instance owns the HttpClient and releases it in Dispose.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using log4net.Core;

namespace Norvedex.UAS.Client
{
    public class UasClient : IUasClient, IDisposable
    {
        /// <summary>
        /// Optional. It stays null when the address-only constructor is used, and only
        /// DeserializeResponse reads it, so logging is skipped when it is absent.
        /// </summary>
        private readonly log4net.Core.ILogger _logger;
        private readonly HttpClient _client;
        private bool _disposed;

        /// <summary>
        /// Sent as the "environmentId" form field with the authorization-code, client-credentials
        /// and password grants. It defaults to an empty string.
        /// </summary>
        private readonly string _environmentId;

        /// <summary>
        /// The chained constructor runs first and sets up the HttpClient; only the logger is
        /// assigned here.
        /// </summary>
        public UasClient(log4net.Core.ILogger logger, string address, string environmentId = "",
            bool validateCertificate = true, HttpMessageHandler messageHandler = null)
            : this(address, environmentId, validateCertificate, messageHandler)
        {
            this._logger = logger;
        }
        
        public UasClient(string address, string environmentId = "", bool validateCertificate = true,
            HttpMessageHandler messageHandler = null)
        {
            _environmentId = environmentId;

            // When a handler is supplied, the HttpClient owns it and disposes it together with
            // itself.
            _client = messageHandler != null 
                ? new HttpClient(messageHandler) 
                : new HttpClient();

            // new Uri throws on a malformed or relative address, so construction fails before any
            // request is made.
            _client.BaseAddress = new Uri(address);

            if (!validateCertificate)
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback =
                    (sender, certificate, chain, sslPolicyErrors) => true;
            }
        }


        public Task<HttpResponseMessage> AuthenticateAuthorizationCode(string code, string redirectUri)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/token";

            var form = new Dictionary<string, string>
            {
                {"grant_type", "authorization_code"},
                {"code", code},
                {"redirect_uri", redirectUri},
                {"environmentId", _environmentId}
            };

            // There is no cancellation token, so only HttpClient.Timeout limits the wait. The
            // status is not checked here.
            return _client.PostAsync(endpoint, new FormUrlEncodedContent(form), CancellationToken.None);
        }

        public async Task<TokenResponse> AuthenticateAuthorizationCodeAsync(string code, string redirectUri)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/token";

            var form = new Dictionary<string, string>
            {
                {"grant_type", "authorization_code"},
                {"code", code},
                {"redirect_uri", redirectUri},
                {"environmentId", _environmentId}
            };

            // Unlike the raw variant, this throws on a non-success status, through
            // DeserializeResponse.
            return await DeserializeResponse(endpoint, form);
        }

        public Task<HttpResponseMessage> AuthenticateClientCredentials(string clientId, string clientSecret,
            string scopes)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/token";

            // Client credentials travel in the form body, not in an Authorization header.
            var form = new Dictionary<string, string>
            {
                {"grant_type", "client_credentials"},
                {"scope", scopes},
                {"client_id", clientId},
                {"client_secret", clientSecret},
                {"environmentId", _environmentId}
            };

            return _client.PostAsync(endpoint, new FormUrlEncodedContent(form), CancellationToken.None);
        }

        public async Task<TokenResponse> AuthenticateClientCredentialsAsync(string clientId, string clientSecret,
            string scopes)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/token";

            var form = new Dictionary<string, string>
            {
                {"grant_type", "client_credentials"},
                {"scope", scopes},
                {"client_id", clientId},
                {"client_secret", clientSecret},
                {"environmentId", _environmentId}
            };

            return await DeserializeResponse(endpoint, form);
        }

        public Task<HttpResponseMessage> AuthenticateRessourceOwner(string clientId, string clientSecret, string scopes,
            string username, string password)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/token";

            // This is the password grant: user credentials are sent together with the client's own
            // id and secret.
            var form = new Dictionary<string, string>
            {
                {"grant_type", "password"},
                {"scope", scopes},
                {"username", username},
                {"password", password},
                {"client_id", clientId},
                {"client_secret", clientSecret},
                {"environmentId", _environmentId}
            };

            return _client.PostAsync(endpoint, new FormUrlEncodedContent(form), CancellationToken.None);
        }

        public async Task<TokenResponse> AuthenticateRessourceOwnerAsync(string clientId, string clientSecret, string scopes, 
            string username, string password)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/token";

            var form = new Dictionary<string, string>
            {
                {"grant_type", "password"},
                {"scope", scopes},
                {"username", username},
                {"password", password},
                {"client_id", clientId},
                {"client_secret", clientSecret},
                {"environmentId", _environmentId}
            };

            return await DeserializeResponse(endpoint, form);
        }

        public Task<HttpResponseMessage> RefreshToken(string refreshToken)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/token";

            // Only the grant type and the token are sent; there is no client id, secret or
            // environmentId, unlike the other grants.
            var form = new Dictionary<string, string>
            {
                {"grant_type", "refresh_token"},
                {"refresh_token", refreshToken}
            };

            return _client.PostAsync(endpoint, new FormUrlEncodedContent(form), CancellationToken.None);
        }

        public Task<HttpResponseMessage> ValidateBearerToken(string accessToken)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/accesstokenvalidation";
            // The token goes in the form field "token", posted to the validation path. The caller
            // interprets the reply.
            var form = new Dictionary<string, string> {{"token", accessToken}};

            return _client.PostAsync(endpoint, new FormUrlEncodedContent(form), CancellationToken.None);
        }

        public Task<HttpResponseMessage> GetUserInfo(string accessToken)
        {
            var endpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/connect/userinfo";
            // A new request is built on each call, so the Authorization header is per-request and
            // never set on the shared client.
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            request.Headers.Add("Authorization", "Bearer " + accessToken);
            return _client.SendAsync(request);
        }

        [Obsolete("This method will be removed soon. Please use AuthenticateRessourceOwner")]
        public Task<HttpResponseMessage> ValidateJalririoBasic(string clientId, string clientSecret, string scopes,
            string username, string password)
        {
            // The method waits for the password-grant reply before it can validate.
            var tokenResponse = AuthenticateRessourceOwner(clientId, clientSecret, scopes, username, password).Result;
            if (tokenResponse.IsSuccessStatusCode == false)
            {
                // On a failed grant, the grant's own response is returned, so the caller sees the
                // token endpoint's error status rather than a validation result.
                return Task.FromResult(tokenResponse);
            }

            var tokenContent = tokenResponse.Content.ReadAsStringAsync().Result;
            var token = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponse>(tokenContent);
            // On success, the result is the validation response for the new access token, not the
            // token itself.
            return ValidateBearerToken(token.AccessToken);
        }

        public Task<HttpResponseMessage> GetDiscoveryEndpoint()
        {
            // This is the standard OpenID Connect discovery path under the base address.
            var discoveryEndpoint = _client.BaseAddress.ToString().TrimEnd('/') + "/.well-known/openid-configuration";
            return _client.GetAsync(discoveryEndpoint);
        }

        /// <summary>
        /// Shared by the three Async grants: it posts the form, then EnsureSuccessStatusCode throws
        /// HttpRequestException on any non-2xx reply before the body is parsed.
        /// </summary>
        private async Task<TokenResponse> DeserializeResponse(string endpoint, Dictionary<string, string> form)
        {
            try
            {
                var result = await _client.PostAsync(endpoint, new FormUrlEncodedContent(form),
                    CancellationToken.None);
                result.EnsureSuccessStatusCode();

                return Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponse>(
                    await result.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                // Logging happens only when a logger was injected and Error level is enabled.
                // Either way, the exception still propagates.
                if(this._logger != null && this._logger.IsEnabledFor(Level.Error))
                {
                    this._logger.Log(this.GetType(), Level.Error, ex.Message, ex);
                }
                // A bare throw rethrows the caught exception and keeps its original stack trace.
                throw;
            }

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The _disposed flag turns repeat calls into no-ops, so the HttpClient is released
            // once. A call with disposing false releases nothing.
            if (!disposing || _disposed) return;
            _disposed = true;

            _client.Dispose();
        }
    }
}
