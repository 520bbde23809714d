using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiHost.Tests
{
    /// <summary>The API host's start (file and site mode), its authentication, its Swagger documents and sign-in proxy, and its stop.</summary>
    [Collection("api")]
    public class HostTests
    {
        /// <summary>
        /// One instance serves the whole "api" collection. It is created before the collection's
        /// first test and disposed after its last, so state such as web access sessions carries
        /// over from test to test.
        /// </summary>
        private readonly ApiFixture _fixture;

        public HostTests(ApiFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Reads the host's whole log from its folder. The tests call it only after a request has
        /// started that host, so the registration lines are already there.
        /// </summary>
        private string Log(Norvedex.Tests.HostedProgram api) => File.ReadAllText(Path.Combine(api.Folder, "logs", "jalririoapi.log"));

        [Fact]
        public void FileMode_StartsWithTheProvidersOfConfigJson()
        {
            // A first request is what starts the web application. This client sends no
            // Authorization header, so an OK on the docs URL shows that startup succeeded.
            using (var client = new ApiClient(_fixture.Api))
            {
                Assert.Equal(HttpStatusCode.OK, client.Get("swagger/docs/v1").StatusCode);
            }
            // File mode takes its providers from bin/config.json, so the log names the Performance
            // class registered there. The site-mode test below expects a different class.
            Assert.Contains("registered Performance provider (Norvedex.WebServiceFactory.Providers.Performance.Log4NetEventListenerProvider)", Log(_fixture.Api));
        }

        [Fact]
        public void SiteMode_StartsFromTheSiteOptions_AndSendsASnapshotPerRequest()
        {
            // A second host in site mode, pointed at the same core and sign-in server. It is
            // disposed when the block ends.
            using (var api = _fixture.StartApi("Jalririo"))
            using (var client = new ApiClient(api))
            {
                Assert.Equal(HttpStatusCode.OK, client.Get("swagger/docs/v1").StatusCode);
                // The count is read after the first request, so the two requests that follow are
                // the only ones between the two readings.
                int events = _fixture.SupervisionEvents();
                client.Get("swagger/docs/v1");
                client.Get("api/v1.0/UASProxy?scope=openid");

                // Two requests give exactly two more supervision events: one snapshot per request.
                // This holds even for the anonymous proxy URL, which answers with a redirect.
                Assert.Equal(events + 2, _fixture.SupervisionEvents());
                Assert.Contains("registered Performance provider (Norvedex.WebServiceFactory.Providers.Performance.EventListenerProvider)", Log(api));
            }
        }

        [Fact]
        public void BearerToken_IsRefusedWhenUnknownOrWithoutTheActionsScopes()
        {
            // Export is a read action, so a token whose data scope is only read may run it.
            // Syncimport needs write.
            string export = ApiClient.Profile() + "/export?objects=Billing";
            using (var unknown = new ApiClient(_fixture.Api, "Bearer", "no-such-token"))
            using (var readOnly = new ApiClient(_fixture.Api, "Bearer", _fixture.Token("openid jalririo read")))
            {
                // An unknown bearer token is refused with 401.
                Assert.Equal(HttpStatusCode.Unauthorized, unknown.Get(export).StatusCode);
                Assert.Equal(HttpStatusCode.OK, readOnly.Get(export).StatusCode);

                var import = readOnly.Post(ApiClient.Profile() + "/syncimport", new MultipartFormDataContent { { new StringContent("<objects/>"), "file", "a.xml" } });
                // The token lacks write, so the import is refused with 401. The code
                // insufficient_scope travels in the reason phrase, not the body.
                Assert.Equal(HttpStatusCode.Unauthorized, import.StatusCode);
                Assert.Equal("insufficient_scope", import.ReasonPhrase);
            }
        }

        [Fact]
        public void AnonymousUrls_AreServedWithoutCredentials_OthersAreNot()
        {
            using (var client = new ApiClient(_fixture.Api))
            {
                // With no Authorization header, both the export route and the dataset syncexport
                // route answer 401.
                Assert.Equal(HttpStatusCode.Unauthorized, client.Get(ApiClient.Profile() + "/export?objects=Billing").StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, client.Get(ApiClient.Profile() + "/datasets/Applications/syncexport").StatusCode);
                // The sign-in proxy (an anonymous URL) sends the Swagger page to the sign-in server's authorize endpoint.
                var redirect = client.Get("api/v1.0/UASProxy?scope=openid");
                // ApiClient turns off automatic redirects, so the 302 itself is seen rather than
                // the page it points to.
                Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
                string location = redirect.Headers.Location.OriginalString;
                Assert.StartsWith(_fixture.UasUrl + "/connect/authorize?response_type=id_token%20token&", location);
                // redirect_uri is read back decoded from the query, so it must equal the proxy's
                // own absolute URL. The sign-in server's reply is later posted there.
                Assert.Equal(_fixture.Api.Url + "api/v1.0/UASProxy", HttpUtility.ParseQueryString(new Uri(location).Query)["redirect_uri"]);
                Assert.Contains("&client_id=swagger&", location);
            }
        }

        [Fact]
        public void SwaggerSignIn_GoesThroughTheProxyToTheLoginPage_AndBackToTheUi()
        {
            // This client follows redirects and keeps cookies, so it walks the round trip the way
            // a browser would. Its cookies are kept across the three requests.
            using (var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }))
            {
                var login = client.GetAsync(_fixture.Api.Url + "api/v1.0/UASProxy?scope=openid").Result;
                // After the redirects are followed, the final request URI is the sign-in server's
                // login page.
                Assert.StartsWith(_fixture.UasUrl + "/login?signin=", login.RequestMessage.RequestUri.ToString());
                Assert.Contains("Your UAS certificate is out of date", ApiClient.Text(login));

                string proxy = HttpUtility.UrlEncode(_fixture.Api.Url + "api/v1.0/UASProxy");
                // With response_mode=form_post, the error comes back as a hidden form field. The
                // openid scope alone leads to the login page, so adding offline_access is what
                // makes the swagger client's request fail with invalid_scope.
                var refused = client.GetStringAsync(_fixture.UasUrl + "/connect/authorize?response_type=id_token%20token&client_id=swagger&nonce=n&response_mode=form_post&scope=openid%20offline_access&redirect_uri=" + proxy).Result;
                Assert.Contains("name=\"error\" value=\"invalid_scope\"", refused);

                // This posts the form the sign-in server would send back. The proxy redirects to
                // the Swagger UI's OAuth callback, passing the id_token value on as access_token
                // with state=oauth2; for example, id_token=abc arrives as access_token=abc.
                var ui = client.PostAsync(_fixture.Api.Url + "api/v1.0/UASProxy", new StringContent("id_token=abc", System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
                Assert.Equal(_fixture.Api.Url + "swagger/ui/o2c-html?access_token=abc&state=oauth2", ui.RequestMessage.RequestUri.ToString());
                Assert.Contains("window.opener.onOAuthComplete(qp)", ApiClient.Text(ui));
            }
        }

        [Fact]
        public void JalririoBasic_SignsInWithLoginAndPassword()
        {
            // This scheme's parameter is login:password as plain text, unlike the Base64 Basic
            // parameter in the next test.
            using (var valid = new ApiClient(_fixture.Api, "JalririoBasic", "mary:Spring-2024"))
            using (var invalid = new ApiClient(_fixture.Api, "JalririoBasic", "mary:Autumn-2023"))
            {
                Assert.Equal(HttpStatusCode.OK, valid.Get("swagger/docs/v1").StatusCode);
                // The docs are served with no header at all, yet a header with a wrong password is
                // refused, so a credential that is sent gets checked even on this URL.
                Assert.Equal(HttpStatusCode.Unauthorized, invalid.Get("swagger/docs/v1").StatusCode);
            }
        }

        [Fact]
        public void Basic_SignsInToTheEnvironmentOfTheRoute()
        {
            // Standard Basic encoding: Base64 of the UTF-8 bytes of user:password.
            string Credentials(string password) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("mary:" + password));
            using (var valid = new ApiClient(_fixture.Api, "Basic", Credentials("Spring-2024")))
            using (var invalid = new ApiClient(_fixture.Api, "Basic", Credentials("Autumn-2023")))
            {
                // The profile route names the environment. The export succeeds with the right
                // password and is refused with the wrong one.
                Assert.Equal(HttpStatusCode.OK, valid.Get(ApiClient.Profile() + "/export?objects=Billing").StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, invalid.Get(ApiClient.Profile() + "/export?objects=Billing").StatusCode);
            }
        }

        [Fact]
        public void SwaggerDocs_RequireOAuth2ScopesOfTheSecuredActions()
        {
            using (var client = new ApiClient(_fixture.Api))
            {
                var docs = (JObject)client.Json("swagger/docs/v1");
                var paths = (JObject)docs["paths"];
                string profile = "/restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}";

                // The document declares an implicit OAuth2 flow, which matches the "id_token
                // token" response type that the proxy asks the sign-in server for.
                Assert.Equal("implicit", (string)docs["securityDefinitions"]["oauth2"]["flow"]);
                // Each secured action lists openid and the host's own scope, plus read or write.
                // The arrays are compared in exactly this order.
                Assert.Equal(new[] { "jalririo", "openid", "read" }, paths[profile + "/export"]["get"]["security"][0]["oauth2"].Select(s => (string)s));
                Assert.Equal(new[] { "jalririo", "openid", "write" }, paths[profile + "/syncimport"]["post"]["security"][0]["oauth2"].Select(s => (string)s));
                // The sign-in proxy route is left out of the documented paths.
                Assert.DoesNotContain("/api/v1.0/UASProxy", paths.Properties().Select(p => p.Name));
            }
        }

        [Fact]
        public void Stop_DiscardsTheWebAccessServersSessionsAndSettings()
        {
            // A separate host, so that stopping it leaves the fixture's host serving the other
            // tests.
            using (var api = _fixture.StartApi("File"))
            using (var client = new ApiClient(api, "Bearer", _fixture.Token()))
            {
                // An authenticated export opens a session on the web access server and gives it
                // settings. The two checks below confirm this before the stop.
                client.Json(ApiClient.Profile() + "/export?objects=Billing");
                Assert.Contains("/NorvedexLicense=1", _fixture.WebAccessInformation());
                Assert.DoesNotContain("Open sessions: 0", _fixture.WebAccessInformation());

                // The web host stops its applications when it stops, as IIS does.
                api.Stop();

                // After the stop, the information reports no open sessions and an empty settings
                // line. "Settings:" followed directly by CRLF means nothing is listed.
                Assert.Contains("Open sessions: 0", _fixture.WebAccessInformation());
                Assert.Contains("Settings: \r\n", _fixture.WebAccessInformation());
            }
        }
    }
}
