// Stand-in for the old IdentityModel 2.x client API that the programs call: TokenClient (the resource
// owner password grant against a token endpoint, client credentials in the body or a Basic header)
// and UserInfoClient (the claims of an access token from a userinfo endpoint), over HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace IdentityModel.Client
{
    public enum AuthenticationStyle
    {
        BasicAuthentication,
        PostValues,
        None
    }

    /// <summary>A token endpoint's answer: the tokens, or the error it gave (OAuth2, else HTTP).</summary>
    public class TokenResponse
    {
        private readonly JObject _json;

        public TokenResponse(string raw, bool success, string reason)
        {
            try { _json = JObject.Parse(raw); } catch (Exception) { _json = new JObject(); }
            Error = (string)_json["error"] ?? (success ? null : reason);
        }

        public bool IsError => Error != null;
        public string Error { get; }
        public string AccessToken => (string)_json["access_token"];
        public string IdentityToken => (string)_json["id_token"];
        public long ExpiresIn => (long?)_json["expires_in"] ?? 0;
    }

    public class TokenClient : IDisposable
    {
        private readonly HttpClient _client;
        private readonly string _address, _clientId, _clientSecret;
        private readonly AuthenticationStyle _style;

        public TokenClient(string address, string clientId, string clientSecret, HttpMessageHandler innerHttpMessageHandler = null, AuthenticationStyle style = AuthenticationStyle.BasicAuthentication)
        {
            _address = address;
            _clientId = clientId;
            _clientSecret = clientSecret;
            _style = style;
            _client = innerHttpMessageHandler == null ? new HttpClient() : new HttpClient(innerHttpMessageHandler);
        }

        public Task<TokenResponse> RequestResourceOwnerPasswordAsync(string userName, string password, string scope = null, IDictionary<string, string> extra = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var fields = new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = userName, ["password"] = password };
            if (!string.IsNullOrEmpty(scope)) fields["scope"] = scope;
            return RequestAsync(fields, extra, cancellationToken);
        }

        private async Task<TokenResponse> RequestAsync(Dictionary<string, string> fields, IDictionary<string, string> extra, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, _address);
            if (_style == AuthenticationStyle.PostValues)
            {
                fields["client_id"] = _clientId;
                if (!string.IsNullOrEmpty(_clientSecret)) fields["client_secret"] = _clientSecret;
            }
            else if (_style == AuthenticationStyle.BasicAuthentication)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(Uri.EscapeDataString(_clientId) + ":" + Uri.EscapeDataString(_clientSecret ?? ""))));
            }
            foreach (var pair in extra ?? new Dictionary<string, string>())
            {
                if (!fields.ContainsKey(pair.Key)) fields[pair.Key] = pair.Value;
            }
            request.Content = new FormUrlEncodedContent(fields);
            using (var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return new TokenResponse(content, response.IsSuccessStatusCode, response.ReasonPhrase);
            }
        }

        public void Dispose() => _client.Dispose();
    }

    /// <summary>A userinfo endpoint's answer: each property of its JSON a claim (an array one claim a value); none when it refused.</summary>
    public class UserInfoResponse
    {
        public UserInfoResponse(string raw, bool success)
        {
            var claims = new List<Claim>();
            if (success)
            {
                foreach (var property in JObject.Parse(raw).Properties())
                {
                    var values = property.Value is JArray array ? array.Select(v => v.ToString()) : new[] { property.Value.ToString() };
                    claims.AddRange(values.Select(v => new Claim(property.Name, v)));
                }
            }
            Claims = claims;
        }

        public IEnumerable<Claim> Claims { get; }
    }

    public class UserInfoClient : IDisposable
    {
        private readonly HttpClient _client = new HttpClient();
        private readonly string _endpoint;

        public UserInfoClient(string endpoint)
        {
            _endpoint = endpoint;
        }

        public async Task<UserInfoResponse> GetAsync(string token, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HttpRequestMessage(HttpMethod.Get, _endpoint);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            using (var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return new UserInfoResponse(content, response.IsSuccessStatusCode);
            }
        }

        public void Dispose() => _client.Dispose();
    }
}
