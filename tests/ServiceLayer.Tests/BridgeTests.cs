/*
 * Calls each bridge class against the core server shared by the core collection, whose tests xUnit
 * runs one at a time. The bridges take no address arguments. The last test reads the site provider
 * address from the application settings itself, and TestSupport reads back what the server and the
 * logger recorded.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using log4net;
using log4net.Config;
using Newtonsoft.Json.Linq;
using Norvedex.Bridge;
using Norvedex.Bridge.Authentication;
using Norvedex.Bridge.Models;
using Norvedex.Bridge.Standalone;
using Norvedex.UAS.Client;
using Xunit;

namespace ServiceLayer.Tests
{
    /// <summary>The bridges' calls to the core stand-in (site provider and web access server), started over core.json.</summary>
    [Collection("core")]
    public class BridgeTests
    {
        /// <summary>
        /// The environment id used for sign-in, for the repository list and for the token client.
        /// </summary>
        private const string Production = "Ev1Prod00001";

        [Fact]
        public void SignIn_ChecksThePasswordAtTheSiteProvider()
        {
            var bridge = new AuthenticationBridge();

            var good = bridge.Authenticate(Production, "mary", "Spring-2024");
            // The two passwords differ only in the case of their first letter, so the test shows
            // the check is case-sensitive.
            var wrong = bridge.Authenticate(Production, "mary", "spring-2024");

            // The error text is the assertion message, so a failed sign-in shows its reason.
            Assert.True(good.IsAuthenticated, good.Error);
            Assert.Equal("mary", good.AuthenticatedLogin);
            Assert.Equal("Pe1Mary00001", good.AuthenticatedPerson);
            Assert.False(string.IsNullOrEmpty(good.AuthToken));
            Assert.False(wrong.IsAuthenticated);
            Assert.Equal("Invalid login name or password", wrong.Error);
        }

        [Fact]
        public void Options_AreReadFromTheSiteOptions()
        {
            var options = new OptionBridge();

            // Each getter returns a result object with Result and IsError, not a task.
            Assert.Equal("FR", options.GetDataLanguage().Result);
            Assert.Equal("http://127.0.0.1:8794/uas", options.GetAuthenticationServiceUrl().Result);
            Assert.Equal("cache", options.GetCacheFileRootPath().Result);
        }

        [Fact]
        public void Options_FallBackAsEachGetterSays()
        {
            var site = new OptionBridge();
            var standalone = new OptionBridgeStandalone();

            var missing = site.GetWindowsAuthenticationServerUrl();
            Assert.True(missing.IsError);
            // A missing option is an error whose text names the section in brackets and then the
            // key.
            Assert.Equal("Option [Authentication]Provider.Windows.ServerUrl not found.", missing.Result);
            // GetLogVerbose gives 0 here, unlike the standalone bridge below, which gives null.
            Assert.Equal("0", site.GetLogVerbose().Result);
            Assert.Equal("http://127.0.0.1:8800/jalririo/Account.aspx", site.GetForgetPasswordUrl().Result);
            // Standalone reads the application settings, and a missing one is no error.
            Assert.Equal("DE", standalone.GetDataLanguage().Result);
            Assert.False(standalone.GetLogVerbose().IsError);
            Assert.Null(standalone.GetLogVerbose().Result);
        }

        [Fact]
        public void SiteConfiguration_NestsTheDottedKeysOfEachSection()
        {
            // ALL asks for every section. Dotted keys become nested objects, so Logger.Level in
            // WebServices is read at WebServices.Logger.Level. Values keep their types: 5 as an
            // integer, false as a boolean.
            var result = new ConfigurationBridge().GetConfiguration("ALL");

            Assert.False(result.IsError, result.Result);
            var webServices = JObject.Parse(result.Result)["WebServices"];
            Assert.Equal(JTokenType.Integer, webServices["Logger"]["Level"].Type);
            Assert.Equal(5, (int)webServices["Logger"]["Level"]);
            Assert.Equal("http://127.0.0.1:8794/uas", (string)webServices["Authentication"]["AuthenticationServerUrl"]);
            Assert.False((bool)webServices["Package"]["IsInstallerEnabled"]);
        }

        [Fact]
        public void SupervisionEvents_ArePostedToTheSiteProvider()
        {
            var bridge = new MessageBridge();
            // Each Set call posts one event, so the count grows by two; Message holds the text of
            // the latest call.
            var before = TestSupport.SupervisionEventCount();

            bridge.SetError(new JalririoMessage { ServerName = "web01", EventName = "Failure", EventData = "disk full" });
            // Fields are tab-separated: E for the error, an empty field, then the event data.
            Assert.Contains("\tE\t\tdisk full", bridge.Message);
            bridge.SetMonitor(new JalririoMessage { ServerName = "web01", EventName = "Request" });
            // A monitor event's text carries the event name with Snapshot appended.
            Assert.Contains("RequestSnapshot", bridge.Message);

            Assert.Equal(before + 2, TestSupport.SupervisionEventCount());
        }

        [Fact]
        public void EnvironmentAndRepositoryLists_ComeFromTheSiteProvider()
        {
            var admin = new AdminBridge();

            // The lists come back as XML text, and an unknown environment gives an error result
            // rather than an exception.
            var environments = admin.GetEnvironments();
            var repositories = admin.GetRepositories(Production);
            var unknown = admin.GetRepositories("NoSuchEnvironment");

            Assert.False(environments.IsError);
            Assert.Contains("<Name>Training</Name>", environments.Result);
            Assert.False(repositories.IsError);
            Assert.Contains("<Name>Adoc</Name>", repositories.Result);
            Assert.True(unknown.IsError);
        }
    
        [Fact]
        public async Task SignInServerClient_ThrowsAndLogsARefusedTokenRequest()
        {
            // log4net is configured from the application configuration before the logger is taken.
            XmlConfigurator.Configure();
            var server = new Uri(ConfigurationManager.AppSettings["NorvedexSiteProvider"]).GetLeftPart(UriPartial.Authority);

            using (var client = new UasClient(LogManager.GetLogger("UasClient").Logger, server, Production))
            {
                // A refused token request throws HttpRequestException, and the assertion below
                // checks that the logged messages mention 404.
                await Assert.ThrowsAsync<HttpRequestException>(() => client.AuthenticateClientCredentialsAsync("jalririo", "secret", "openid"));
            }

            Assert.Contains(TestSupport.LoggedMessages("UasClient"), m => m.Contains("404"));
        }
    }
}
