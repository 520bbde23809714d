/*
 * Checks which identity providers the sign-in server sets up at start, and how the Windows sign-in
 * service issues codes, exchanges them for user info and filters roles. The checks run against
 * programs the shared sign-in fixture hosts. Every request goes through one client that does not
 * follow redirects, so a test reads each redirect's Location header itself. Answer, Connect and
 * ConnectElsewhere wrap the request shapes the tests repeat. A test that needs other settings
 * starts its own server or service from the fixture and disposes it before returning, so the
 * shared ones stay as configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Norvedex.Uas.WindowsAuthenticationService;
using Xunit;

namespace IdentityProviders.Tests
{
    /// <summary>The identity providers at the sign-in server's start, and the Windows sign-in round trip.</summary>
    [Collection("sign-in")]
    public class IdentityProviderTests
    {
        /// <summary>
        /// This client comes from the fixture and has automatic redirects turned off, which is what
        /// lets Connect and the tests see each redirect's Location rather than the page it points
        /// to.
        /// </summary>
        private static readonly HttpClient Http = SignInFixture.Http;
        private readonly SignInFixture F;

        public IdentityProviderTests(SignInFixture fixture) => F = fixture;

        /// <summary>
        /// Blocks on the task, so a failed request surfaces as an AggregateException that fails the
        /// test.
        /// </summary>
        private static HttpResponseMessage Get(string url) => Http.GetAsync(url).Result;

        /// <summary>The WWW-Authenticate a middleware answers at the address its sign-in service would return to.</summary>
        private static string Answer(HostedProgram uas, string path) => Get(uas.Url + path).Headers.WwwAuthenticate.SingleOrDefault()?.ToString();

        /// <summary>
        /// Returns the redirect target of api/connect, or null when the answer carries no Location
        /// header; tests parse the code and state out of this string.
        /// </summary>
        private string Connect(HostedProgram service, string query) => Get(service.Url + "api/connect?" + query).Headers.Location?.ToString();

        /// <summary>The status of a connect whose redirect_uri is not one of the service's RedirectUris.</summary>
        private static HttpStatusCode ConnectElsewhere(HostedProgram service) =>
            Get(service.Url + "api/connect?redirect_uri=" + Uri.EscapeDataString("http://other.example/back") + "&state=s4").StatusCode;

        [Fact]
        public void Start_ConfiguresEveryEnabledProvider_WhoseMiddlewareAnswersWithItsCaption_BehindTheCertificateGate()
        {
            // Each enabled provider's middleware answers a GET at its callback path with a
            // WWW-Authenticate naming its scheme, with the Caption the fixture set as the realm.
            Assert.Equal("Salesforce realm=\"Salesforce login\"", Answer(F.Uas, "signin-salesforce"));
            Assert.Equal("WSFederation realm=\"WS Federation\"", Answer(F.Uas, "signin-wsfederation"));
            Assert.Equal("Cas realm=\"CAS login\"", Answer(F.Uas, "signin-cas"));
            Assert.Equal("OIDC realm=\"OpenID Connect\"", Answer(F.Uas, "signin-oidc"));
            Assert.Equal("SAML2 realm=\"ADFS\"", Answer(F.Uas, "AuthServices/Acs"));
            Assert.Equal("Microsoft realm=\"Microsoft account\"", Answer(F.Uas, "signin-microsoft"));
            // The Windows middleware takes only the Windows sign-in service's answer (with its state).
            Assert.Equal(HttpStatusCode.InternalServerError, Get(F.Uas.Url + "signin-windows").StatusCode);
            // The server's log is read only after the requests above have been made.
            string log = SignInFixture.Log(F.Uas);
            // Six of the configured providers must each log an initialization line, and the
            // Windows caption must appear among the logged parameters, quoted as a JSON property.
            foreach (var provider in new[] { "Salesforce", "WsFederation", "Cas", "OIDC", "Windows", "Microsoft" })
                Assert.Contains(provider + " Identity Provider Initialization with parameters", log);
            Assert.Contains("\"Caption\": \"Windows account\"", log);

            string login = Get(F.Uas.Url + "connect/authorize?client_id=dtpx&response_type=" + Uri.EscapeDataString("id_token token") + "&scope=openid&nonce=n1&redirect_uri="
                + Uri.EscapeDataString("http://127.0.0.1:8800/jalririo/uaslogin.ashx")).Headers.Location.ToString();
            // Following that Location by hand reaches the login page, which carries the
            // out-of-date certificate notice.
            Assert.Contains("Your UAS certificate is out of date.", Get(login).Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Start_LeavesADisabledProvider_AndOneWhoseKeyDiffersInCase_Unconfigured()
        {
            // Starts a second server on a free port with three providers. The first is disabled.
            // The second has the key "CAS", which differs only in case from the shared server's
            // "Cas". The third is enabled and should start. The server is disposed when the using
            // block ends.
            using (var uas = F.SignInServer(url => new JObject
            {
                ["Salesforce"] = new JObject { ["Enabled"] = false, ["ClientId"] = "sf-id", ["ClientSecret"] = "sf-secret", ["CallbackPath"] = "signin-salesforce" },
                ["CAS"] = new JObject { ["Enabled"] = true, ["CallbackPath"] = "signin-cas" },
                ["Microsoft"] = new JObject { ["Enabled"] = true, ["ClientId"] = "ms-id", ["ClientSecret"] = "ms-secret", ["Caption"] = "Microsoft account", ["CallbackPath"] = "signin-microsoft" },
            }))
            {
                Assert.Equal("Microsoft realm=\"Microsoft account\"", Answer(uas, "signin-microsoft"));
                // An unconfigured provider leaves its callback path unhandled, and the server
                // answers 404 there.
                Assert.Equal(HttpStatusCode.NotFound, Get(uas.Url + "signin-salesforce").StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, Get(uas.Url + "signin-cas").StatusCode);
                string log = SignInFixture.Log(uas);
                Assert.Contains("Microsoft Identity Provider Initialization with parameters", log);
                // Splitting on the marker yields one piece more than there are occurrences. After
                // skipping the first piece exactly one must remain, so only one provider logged
                // its initialization.
                Assert.Single(log.Split(new[] { "Identity Provider Initialization" }, StringSplitOptions.None).Skip(1));
            }
        }

        [Fact]
        public void Connect_IssuesACodeForTheProcessUser_AndRedirectsWithTheState()
        {
            string location = Connect(F.Windows, "redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1/back") + "&state=s1");

            // The service redirects to the given redirect_uri with a 32-digit lowercase hex code
            // and echoes the state. The anchors make the pattern reject any extra query parameter.
            Assert.Matches("^http://127.0.0.1/back\\?code=[0-9a-f]{32}&state=s1$", location);
            // A redirect_uri outside RedirectUris gets a 400 instead of a redirect.
            Assert.Equal(HttpStatusCode.BadRequest, ConnectElsewhere(F.Windows));
        }

        [Fact]
        public void Connect_WithoutAWindowsUser_DeniesAccess()
        {
            // The fixture sets authentication mode None in this copy's Web.config, so its requests
            // carry no Windows user.
            using (var service = F.WindowsService(windowsUser: false))
            {
                // With a listed redirect_uri but no user, the refusal goes back to the client as
                // error=access_denied, still carrying the state.
                Assert.Equal("http://127.0.0.1/back?error=access_denied&state=s3", Connect(service, "redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1/back") + "&state=s3"));
                // Without a redirect_uri, the same missing user gives 401 instead of a redirect.
                Assert.Equal(HttpStatusCode.Unauthorized, Get(service.Url + "api/connect").StatusCode);
                // The redirect_uri check still refuses with 400 even when there is no user.
                Assert.Equal(HttpStatusCode.BadRequest, ConnectElsewhere(service));
            }
        }

        [Fact]
        public void Token_GivesTheUserInfoOfTheCode_AndNoneForAnUnknownCode()
        {
            string code = Connect(F.Windows, "redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1/back") + "&state=s2").Split('=', '&')[1];

            // The token answer is the user info stored for that code. Both Subject and
            // SamAccountName hold the test process's own user name, and State holds the state
            // given at connect.
            var userInfo = JObject.Parse(Token(F.Windows, code));
            Assert.Equal(Environment.UserName, (string)userInfo["Subject"]);
            Assert.Equal(Environment.UserName, (string)userInfo["SamAccountName"]);
            Assert.Equal("s2", (string)userInfo["State"]);
            // A well-formed code that was never issued yields the body null, the JSON null
            // literal; the status is not checked.
            Assert.Equal("null", Token(F.Windows, "0123456789abcdef0123456789abcdef"));
        }

        /// <summary>
        /// Posts the code as a form body and returns the body text whatever the status.
        /// </summary>
        private static string Token(HostedProgram service, string code) =>
            Http.PostAsync(service.Url + "api/token", new StringContent("code=" + code, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;

        [Fact]
        public void Roles_AreTheUsersGroupsListedInWindowsRoles_AtMostMaxWindowsRoles()
        {
            // Calls api/connect without a redirect_uri. The body is a JSON string whose text after
            // " roles:" is a comma-separated list; the +7 skips the seven characters of " roles:".
            string[] Roles(HostedProgram service)
            {
                string answer = JsonConvert.DeserializeObject<string>(Get(service.Url + "api/connect").Content.ReadAsStringAsync().Result);
                return answer.Substring(answer.IndexOf(" roles:") + 7).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            // No filter, no limit: every group of the user, as "group:group" (name, then the converted name).
            var all = Roles(F.Windows);
            Assert.NotEmpty(all);
            // The first listed group is the one a limit of 1 must keep, so this relies on the list
            // order being the same for every service.
            string group = all[0].Split(':')[0];

            // WindowsRoles names an unknown group and then every group of the user. With
            // MaxWindowsRoles 1 only the first of the user's groups remains, and the unknown name
            // adds nothing.
            using (var service = F.WindowsService(new Dictionary<string, string> { ["WindowsRoles"] = "nosuchgroup;" + string.Join("|", all.Select(r => r.Split(':')[0])), ["MaxWindowsRoles"] = "1" }))
                Assert.Equal(new[] { group + ":" + group }, Roles(service));
            // A filter that names only a group the user lacks leaves no roles.
            using (var service = F.WindowsService(new Dictionary<string, string> { ["WindowsRoles"] = "nosuchgroup" }))
                Assert.Empty(Roles(service));
        }

        [Fact]
        public void UserNameConverter_PutsTheDomainAfterTheName()
        {
            var converter = new UserNameConverter();

            // "DOMAIN\name" becomes "name@DOMAIN" with the domain's case kept, and a name without
            // a backslash comes back unchanged.
            Assert.Equal("mary@NORVEDEX", converter.Convert("NORVEDEX\\mary"));
            Assert.Equal("mary", converter.Convert("mary"));
        }

        [Fact]
        public void WindowsMiddleware_ExchangesTheServicesCode_AndSignsTheUserIn()
        {
            // The state a challenge would give: the sign-in's properties (where to go on) as base64url JSON.
            string state = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\".redirect\":\"" + F.Uas.Url + "callback\"}")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // The service is asked to send its code to the sign-in server's signin-windows path,
            // which the fixture listed in RedirectUris.
            string callback = Connect(F.Windows, "redirect_uri=" + Uri.EscapeDataString(F.Uas.Url + "signin-windows") + "&state=" + state);

            Assert.StartsWith(F.Uas.Url + "signin-windows?code=", callback);
            // Following that callback by hand, the middleware takes the code, signs the user in
            // (the log line below) and redirects to the .redirect carried in the state.
            Assert.Equal(F.Uas.Url + "callback", Get(callback).Headers.Location.ToString());
            Assert.Contains("User " + Environment.UserName + " is authenticated by Windows", SignInFixture.Log(F.Uas));
            // A code that was never issued, sent with the same state, is refused by a redirect to
            // that same .redirect with error=access_denied.
            Assert.Equal(F.Uas.Url + "callback?error=access_denied", Get(F.Uas.Url + "signin-windows?code=0123456789abcdef0123456789abcdef&state=" + state).Headers.Location.ToString());
        }

        [Fact]
        public void Example_SendsItsVisitorsToTheSignInServersLoginPage()
        {
            // The example site and the sign-in server it brings along share this one free port and
            // are told apart by their paths under host.
            int port = HostedProgram.FreePort();
            string host = "http://127.0.0.1:" + port;
            var settings = new Dictionary<string, string> { ["UasUrl"] = host + "/uas/", ["RedirectUri"] = host + "/uasclientexample/signin-oidc" };
            using (var site = HostedProgram.Web("uasclientexample", settings, port, with: new[] { "uas" }))
            {
                // The sign-in server's dtpx client accepts the example's redirect uri, at this host.
                string config = System.IO.Path.Combine(site.Folders["uas"], "bin", "config.json");
                // Every occurrence of the shipped prefix is replaced, and this happens before any
                // request reaches the site.
                System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(config).Replace("http://127.0.0.1:8800/", host + "/"));

                // The first visit is challenged with a 302 Found that points at the sign-in
                // server's authorize endpoint.
                var challenge = Get(site.Url);
                Assert.Equal(HttpStatusCode.Found, challenge.StatusCode);
                string location = challenge.Headers.Location.ToString();
                Assert.StartsWith(host + "/uas/connect/authorize?", location);
                var query = System.Web.HttpUtility.ParseQueryString(new Uri(location).Query);
                // The challenge asks for the implicit-flow response type, and for two more scopes
                // beside openid.
                Assert.Equal(("dtpx", host + "/uasclientexample/signin-oidc", "id_token token", "openid profile jalririo"), (query["client_id"], query["redirect_uri"], query["response_type"], query["scope"]));
                Assert.NotEmpty(query["state"]);
                // The nonce in the query also names the one cookie set,
                // OpenIdConnect.nonce.<nonce>, with the value N and the path /.
                Assert.StartsWith("OpenIdConnect.nonce." + query["nonce"] + "=N; path=/", challenge.Headers.GetValues("Set-Cookie").Single());

                // A second client that does follow redirects ends on the login page; its last
                // request's address starts with login?signin=.
                using (var browser = new HttpClient())
                {
                    var login = browser.GetAsync(location).Result;
                    Assert.StartsWith(host + "/uas/login?signin=", login.RequestMessage.RequestUri.ToString());
                    Assert.Contains("Your UAS certificate is out of date", login.Content.ReadAsStringAsync().Result);
                }
            }
        }
    }
}
