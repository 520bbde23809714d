using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services.Default;
using IdentityServer3.Core.ViewModels;
using Norvedex.UAS.DataComponent;
using Newtonsoft.Json.Linq;
using Norvedex.UAS.Client;
using Norvedex.UAS.DataComponent.Redis.Store;
using Norvedex.UAS.DataComponent.Stores;
using StackExchange.Redis;
using Xunit;

namespace Uas.Tests
{
    /// <summary>Calls to the sign-in server as the other programs make them: 011's UasClient, or plain HTTP.</summary>
    public abstract class UasCalls
    {
        /// <summary>
        /// Shared and with redirects off, so tests see the 302 and its Location rather than the
        /// page it points to.
        /// </summary>
        protected static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        protected readonly UasFixture F;

        protected UasCalls(UasFixture fixture) => F = fixture;

        /// <summary>
        /// F.Uas.Url ends with '/', as the issuer check shows, so paths are given without a leading
        /// slash.
        /// </summary>
        protected string Url(string path) => F.Uas.Url + path;

        /// <summary>The reference caller; with a client, it authenticates as that client (Basic), as the code and refresh grants need.</summary>
        protected UasClient Client(string environmentId = UasFixture.Production, string clientId = null) =>
            new UasClient(F.Uas.Url, environmentId, false, clientId == null ? null : new ClientAuthentication(clientId));

        /// <summary>
        /// Blocks on the body. It throws if the body isn't JSON, such as an HTML page.
        /// </summary>
        protected static JObject Json(HttpResponseMessage response) => JObject.Parse(response.Content.ReadAsStringAsync().Result);

        protected static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>
        /// A raw form post with no Authorization header: the client id and secret go in the form,
        /// so the token endpoint's own checks are reached.
        /// </summary>
        protected HttpResponseMessage PostToken(string form) =>
            Http.PostAsync(Url("connect/token"), new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

        /// <summary>
        /// Password grant for the core user. offline_access is in the default scopes, so a refresh
        /// token comes back.
        /// </summary>
        protected string MaryToken(string scopes = "openid jalririo offline_access") =>
            Client().AuthenticateRessourceOwnerAsync("JalririoAPI", "secret", scopes, "mary", "Spring-2024").Result.AccessToken;

        /// <summary>
        /// Puts Basic client credentials on every request the UasClient sends. The secret is fixed.
        /// </summary>
        private sealed class ClientAuthentication : DelegatingHandler
        {
            private readonly string _clientId;

            public ClientAuthentication(string clientId) : base(new HttpClientHandler()) => _clientId = clientId;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // For "JalririoAPI" the header is "Basic " plus base64 of "JalririoAPI:secret".
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(_clientId + ":secret")));
                return base.SendAsync(request, cancellationToken);
            }
        }
    }

    /// <summary>The sign-in server's jobs with its in-memory data components, and the rules they rest on.</summary>
    public class InMemoryUasTests : UasCalls, IClassFixture<InMemoryUas>
    {
        public InMemoryUasTests(InMemoryUas fixture) : base(fixture) { }

        [Fact]
        public void Start_LoadsTheConfiguration_AndWritesScopesAndCorsOriginsToTheStores()
        {
            // This first request starts the server, which loads config.json and fills the stores;
            // the log and CORS checks below rely on that.
            var discovery = Client().GetDiscoveryEndpoint().Result;

            var document = Json(discovery);
            // The issuer has no trailing slash, while the endpoints are built on the slashed base
            // URL.
            Assert.Equal(F.Uas.Url.TrimEnd('/'), (string)document["issuer"]);
            Assert.Equal(F.Uas.Url + "connect/token", (string)document["token_endpoint"]);
            var scopes = document["scopes_supported"].Values<string>().ToList();
            Assert.Contains("read", scopes);
            Assert.Contains("jalririo", scopes);
            Assert.Contains("Authentication configuration", F.Log);
            // Sends an Origin header and returns the single Access-Control-Allow-Origin value, or
            // null when that origin isn't allowed.
            string AllowedOrigin(string origin)
            {
                var request = new HttpRequestMessage(HttpMethod.Get, Url(".well-known/openid-configuration"));
                request.Headers.Add("Origin", origin);
                return Http.SendAsync(request).Result.Headers.TryGetValues("Access-Control-Allow-Origin", out var values) ? values.Single() : null;
            }
            Assert.Equal("http://127.0.0.1:8800", AllowedOrigin("http://127.0.0.1:8800"));
            Assert.Null(AllowedOrigin("http://127.0.0.1:9999"));
        }

        [Fact]
        public void PasswordGrant_GivesTokensForTheCoreUser_AndTheUserServicesErrorForAWrongPassword()
        {
            var good = Client().AuthenticateRessourceOwner("JalririoAPI", "secret", "openid jalririo offline_access", "mary", "Spring-2024").Result;
            // The password differs only in case, so the check must be case-sensitive.
            var wrong = Client().AuthenticateRessourceOwner("JalririoAPI", "secret", "openid jalririo", "mary", "spring-2024").Result;

            Assert.Equal(HttpStatusCode.OK, good.StatusCode);
            var tokens = Json(good);
            Assert.Equal("Bearer", (string)tokens["token_type"]);
            // One hour, in seconds.
            Assert.Equal(3600, (int)tokens["expires_in"]);
            Assert.NotNull(tokens["refresh_token"]);
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Equal("invalid_grant", (string)Json(wrong)["error"]);
            // The description carries the user service's own error code and text.
            Assert.StartsWith("001 - Invalid credentials", (string)Json(wrong)["error_description"]);
        }

        [Fact]
        public void ClientCredentials_GiveTheClientATokenOfItsOwn()
        {
            var token = Client().AuthenticateClientCredentialsAsync("jalririo", "secret", "read write").Result;

            var claims = Json(Client().ValidateBearerToken(token.AccessToken).Result);
            Assert.Equal("jalririo", (string)claims["client_id"]);
            Assert.Equal(new[] { "read", "write" }, claims["scope"].Values<string>());
            // No sub: the token stands for the client itself, not for a user.
            Assert.Null(claims["sub"]);
        }

        [Fact]
        public void Refresh_GivesANewAccessToken_AndTheOneTimeRefreshTokenIsReplaced()
        {
            var first = Client().AuthenticateRessourceOwnerAsync("JalririoAPI", "secret", "openid jalririo offline_access", "mary", "Spring-2024").Result;

            // Refreshing needs the client's Basic authentication. This first refresh consumes the
            // one-time refresh token.
            var refreshed = Json(Client(clientId: "JalririoAPI").RefreshToken(first.RefreshToken).Result);
            // Reusing the consumed refresh token must end in invalid_grant.
            var again = Client(clientId: "JalririoAPI").RefreshToken(first.RefreshToken).Result;

            Assert.NotEqual(first.AccessToken, (string)refreshed["access_token"]);
            Assert.NotEqual(first.RefreshToken, (string)refreshed["refresh_token"]);
            Assert.Equal("mary", (string)Json(Client().ValidateBearerToken((string)refreshed["access_token"]).Result)["sub"]);
            Assert.Equal("invalid_grant", (string)Json(again)["error"]);
        }

        [Fact]
        public void AccessTokenValidation_GivesTheTokensClaims_AndUserInfoTheUserServicesClaims()
        {
            string token = MaryToken();

            var posted = Json(Client().ValidateBearerToken(token).Result);
            // The GET form of validation, with space-separated expected scopes escaped. Both
            // scopes are in the token, so it answers 200.
            var expected = Http.GetAsync(Url("connect/accesstokenvalidation?token=" + token + "&expectedScopes=" + Uri.EscapeDataString("jalririo openid"))).Result;
            // read isn't among the token's scopes.
            var wrongScope = Http.GetAsync(Url("connect/accesstokenvalidation?token=" + token + "&expectedScopes=read")).Result;
            // A handle the server never issued.
            var unknown = Client().ValidateBearerToken("0123456789abcdef").Result;
            var userInfo = Json(Client().GetUserInfo(token).Result);

            Assert.Equal("mary", (string)posted["sub"]);
            Assert.Equal("JalririoAPI", (string)posted["client_id"]);
            Assert.Equal(new[] { "openid", "jalririo", "offline_access" }, posted["scope"].Values<string>());
            Assert.Equal(HttpStatusCode.OK, expected.StatusCode);
            // This endpoint reports its errors in Message, not in the OAuth error field.
            Assert.Equal("insufficient_scope", (string)Json(wrongScope)["Message"]);
            Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
            Assert.Equal("invalid_token", (string)Json(unknown)["Message"]);
            Assert.Equal("mary", (string)userInfo["sub"]);
            Assert.Equal("mary", (string)userInfo["JALRIRIO_AUTH_LOGIN"]);
            Assert.Equal(UasFixture.Production, (string)userInfo["JALRIRIO_ENVIRONMENT_ID"]);
            Assert.False(string.IsNullOrEmpty((string)userInfo["JALRIRIO_AUTH_TOKEN"]));
        }

        [Fact]
        public void LoginPage_ShowsTheCertificateGatesRefusal_AndTakesNoAnswer()
        {
            // Code flow without a signed-in user: the server answers 302 to its login page with a
            // signin id.
            var authorize = Http.GetAsync(Url("connect/authorize?client_id=JalririoMobile&response_type=code&scope=openid%20read&state=s1"
                + "&redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1:8800/jalririomobile/callback"))).Result;
            string login = authorize.Headers.Location.ToString();
            var page = Http.GetAsync(login).Result;
            // Credentials are posted anyway. The gate must refuse them and issue no redirect.
            var answer = Http.PostAsync(login, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["environmentId"] = UasFixture.Production, ["username"] = "mary", ["password"] = "Spring-2024"
            })).Result;

            Assert.Equal(HttpStatusCode.Found, authorize.StatusCode);
            Assert.StartsWith(F.Uas.Url + "login?signin=", login);
            // The gate's message replaces the login form entirely.
            Assert.Contains("Your UAS certificate is out of date.", Text(page));
            Assert.DoesNotContain("<form", Text(page));
            Assert.Contains("Content-Security-Policy", page.Headers.Select(h => h.Key));
            Assert.Contains("the login form was not shown", Text(answer));
            Assert.Null(answer.Headers.Location);
        }

        [Fact]
        public void TokenEndpoint_ChecksTheClientItsGrantAndItsScopes()
        {
            // Posts without Basic authentication and returns only the OAuth error field.
            string Error(string form) => (string)Json(PostToken(form))["error"];

            // A wrong secret and an unknown client both give invalid_client.
            Assert.Equal("invalid_client", Error("grant_type=client_credentials&client_id=jalririo&client_secret=other&scope=read"));
            Assert.Equal("invalid_client", Error("grant_type=client_credentials&client_id=nobody&client_secret=secret&scope=read"));
            // implicit is never a grant the token endpoint takes.
            Assert.Equal("unsupported_grant_type", Error("grant_type=implicit&client_id=jalririo&client_secret=secret"));
            // Each grant is for the clients of its flow.
            Assert.Equal("unauthorized_client", Error("grant_type=password&client_id=jalririo&client_secret=secret&scope=read&username=mary&password=Spring-2024"));
            Assert.Equal("unauthorized_client", Error("grant_type=client_credentials&client_id=JalririoAPI&client_secret=secret&scope=read"));
            Assert.Equal("unauthorized_client", Error("grant_type=authorization_code&client_id=JalririoAPI&client_secret=secret&code=x&redirect_uri=y"));
            // Right client and redirect URI but a code never stored, so the grant is refused, not
            // the client.
            Assert.Equal("invalid_grant", Error("grant_type=authorization_code&client_id=JalririoMobile&client_secret=secret&code=unknown&redirect_uri="
                + Uri.EscapeDataString("http://127.0.0.1:8800/jalririomobile/callback")));
            // Scopes: allowed to the client, known, and no user scopes for a client acting for itself.
            Assert.Equal("invalid_scope", Error("grant_type=client_credentials&client_id=jalririo&client_secret=secret&scope=jalririo"));
            Assert.Equal("invalid_scope", Error("grant_type=password&client_id=JalririoAPI&client_secret=secret&scope=profile&username=mary&password=Spring-2024"));
            // An empty scope is refused too; it isn't taken as all the allowed scopes.
            Assert.Equal("invalid_scope", Error("grant_type=client_credentials&client_id=jalririo&client_secret=secret&scope="));
        }

        [Fact]
        public void UserService_RefusesAnUnknownEnvironment_ItsForcedProviderWaitsBehindTheGate_AndADisabledClientGetsNoToken()
        {
            // An unknown environment id gets the same 001 refusal as a wrong password.
            var unknownEnvironment = Client("Zz9Unknown00").AuthenticateRessourceOwner("JalririoAPI", "secret", "openid", "mary", "Spring-2024").Result;
            // InMemoryUas configures retired with Enabled false.
            var disabled = Client().AuthenticateRessourceOwner("retired", "secret", "openid", "mary", "Spring-2024").Result;
            // One provider (Microsoft) is enabled: the user service would send the sign-in there, but the certificate gate comes first.
            string login = Http.GetAsync(Url("connect/authorize?client_id=dtpx&response_type=" + Uri.EscapeDataString("id_token token") + "&scope=openid&nonce=n1"
                + "&redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1:8800/jalririo/uaslogin.ashx"))).Result.Headers.Location.ToString();
            // The gate answers 200 with its page instead of redirecting to the provider.
            var page = Http.GetAsync(login).Result;

            Assert.StartsWith("001 - Invalid credentials", (string)Json(unknownEnvironment)["error_description"]);
            Assert.Equal("invalid_client", (string)Json(disabled)["error"]);
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("Your UAS certificate is out of date.", Text(page));
        }
    }

    /// <summary>The login page the server shows once the certificate gate lets a sign-in through.</summary>
    public class ViewServiceTests
    {
        [Fact]
        public void LoginPage_PostsTheEnvironmentWithTheCredentials_ToTheSignInsLoginUrl()
        {
            // Built directly, without a server, because the live gate never lets the form show.
            var page = new CustomViewService(new DefaultViewServiceOptions(), new EmbeddedAssetsViewLoader()).Login(new LoginViewModel
            {
                SiteName = "UAS", LoginUrl = "http://127.0.0.1:8800/uas/login?signin=abc", Username = "mary", ErrorMessage = "001 - <refused>",
                AntiForgery = new AntiForgeryTokenViewModel { Name = "idsrv.xsrf", Value = "x1" }
            }, new SignInMessage()).Result;

            string html = new StreamReader(page).ReadToEnd();
            Assert.Contains("<form method=\"post\" action=\"http://127.0.0.1:8800/uas/login?signin=abc\">", html);
            Assert.Contains("name=\"environmentId\"", html);
            Assert.Contains("name=\"username\" value=\"mary\"", html);
            Assert.Contains("name=\"idsrv.xsrf\" value=\"x1\"", html);
            // The error message is HTML-encoded.
            Assert.Contains("001 - &lt;refused&gt;", html);
        }
    }

    /// <summary>The sign-in server with the Redis data components.</summary>
    public class RedisUasTests : UasCalls, IClassFixture<RedisUas>
    {
        /// <summary>
        /// Must equal the redirect URI stored with the code for the redemption to pass.
        /// </summary>
        private const string Callback = "http://127.0.0.1:8800/jalririomobile/callback";

        public RedisUasTests(RedisUas fixture) : base(fixture) { }

        [Fact]
        public void RedisFabric_KeepsClientsAndTokens_AndAStoredAuthorizationCodeIsRedeemedOnce()
        {
            // Started by its first request: the configured clients are then in Redis.
            string token = MaryToken("openid jalririo");
            // A code as the authorize endpoint keeps it after a sign-in (which the certificate gate refuses here).
            var codes = new AuthorizationCodeStore(new RedisOperationalDataComponent(UasFixture.Redis),
                new ClientStore(new RedisClientDataComponent(UasFixture.Redis)), new ScopeStore(new RedisScopeDataComponent(UasFixture.Redis)));
            // Two codes: one redeemed twice, and one redeemed with a different redirect URI.
            string code = Guid.NewGuid().ToString("N"), other = Guid.NewGuid().ToString("N");
            foreach (var handle in new[] { code, other })
            {
                // Stored as the authorize endpoint would store it. Client and scopes are read from
                // Redis, so the configured ones must already be there.
                codes.StoreAsync(handle, new AuthorizationCode
                {
                    Client = new ClientStore(new RedisClientDataComponent(UasFixture.Redis)).FindClientByIdAsync("JalririoMobile").Result,
                    Subject = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("sub", "mary"), new Claim("idp", "norvedex"), new Claim("amr", "password") })),
                    RequestedScopes = new ScopeStore(new RedisScopeDataComponent(UasFixture.Redis)).FindScopesAsync(new[] { "read", "offline_access" }).Result,
                    RedirectUri = Callback
                }).Wait();
            }

            var redeemed = Client(clientId: "JalririoMobile").AuthenticateAuthorizationCode(code, Callback).Result;
            var again = Client(clientId: "JalririoMobile").AuthenticateAuthorizationCode(code, Callback).Result;
            // A redirect URI other than the stored one must be refused.
            var elsewhere = Client(clientId: "JalririoMobile").AuthenticateAuthorizationCode(other, "http://127.0.0.1:8800/elsewhere").Result;

            var tokens = Json(redeemed);
            // offline_access among the stored scopes gives a refresh token.
            Assert.NotNull(tokens["refresh_token"]);
            var claims = Json(Client().ValidateBearerToken((string)tokens["access_token"]).Result);
            Assert.Equal("JalririoMobile", (string)claims["client_id"]);
            Assert.Equal("mary", (string)claims["sub"]);
            Assert.Equal("invalid_grant", (string)Json(again)["error"]);
            Assert.Equal("invalid_grant", (string)Json(elsewhere)["error"]);
            using (var redis = ConnectionMultiplexer.Connect(UasFixture.Redis))
            {
                // Key names of the Redis data components: clients in the hash uas:clients, tokens
                // under uas:token: plus their handle.
                Assert.True(redis.GetDatabase().HashExists("uas:clients", "JalririoMobile"));
                Assert.True(redis.GetDatabase().KeyExists("uas:token:" + token));
            }
        }
    }
}
