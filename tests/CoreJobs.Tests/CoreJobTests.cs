using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

namespace CoreJobs.Tests
{
    // The jobs of the monitoring API (042) and the consoles portal (043), on the web host, against the core stand-in.
    public class CoreJobTests : IClassFixture<CoreFixture>
    {
        /// <summary>
        /// One client serves every test; each call blocks on .Result, so a test's requests run one
        /// after another.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly CoreFixture _f;

        /// <summary>
        /// xUnit builds the fixture once for the class and hands the same instance to every test,
        /// so CorePid and the open session are shared.
        /// </summary>
        public CoreJobTests(CoreFixture fixture) => _f = fixture;

        /// <summary>
        /// A node named n1 with both the web access and the site provider URL on the first core;
        /// tests needing a node without one of them build their own object.
        /// </summary>
        private object Node => new { name = "n1", mwasurl = _f.CoreUrl + "/mwas", sspurl = _f.CoreUrl + "/NorvedexSSP" };

        /// <summary>
        /// The API takes this JSON array text as the string field servernodesEncoded, not as nested
        /// JSON.
        /// </summary>
        private static string Nodes(params object[] nodes) => JsonConvert.SerializeObject(nodes);

        private HttpResponseMessage Send(HttpMethod method, string route, object body = null)
        {
            // The route is appended straight after the monitor's URL, so that URL must end with a
            // slash.
            var request = new HttpRequestMessage(method, _f.Monitor.Url + "api/wmon/v1/" + route);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return Client.SendAsync(request).Result;
        }

        private JObject Post(string route, object body, HttpStatusCode expected = HttpStatusCode.Accepted)
        {
            var response = Send(HttpMethod.Post, route, body);
            string text = response.Content.ReadAsStringAsync().Result;
            // Success is 202 Accepted; the message carries status and body so a failing call shows
            // the server's reply.
            Assert.True(expected == response.StatusCode, response.StatusCode + ": " + text);
            return JObject.Parse(text);
        }

        private JObject Get(string route)
        {
            var response = Send(HttpMethod.Get, route);
            string text = response.Content.ReadAsStringAsync().Result;
            Assert.True(HttpStatusCode.Accepted == response.StatusCode, response.StatusCode + ": " + text);
            return JObject.Parse(text);
        }

        /// <summary>A long command answers "pending" first; its result route is polled until it is done.</summary>
        private JObject Poll(string kind, JObject first, string nodes)
        {
            // The first reply must already be pending; a command that finished at once fails here
            // instead of being polled.
            Assert.Equal("pending", (string)first["result"]);
            JObject status = first;
            // At most 100 polls 100 ms apart, about ten seconds; a status still pending after that
            // is returned as is, and the caller's success check fails.
            for (int i = 0; i < 100 && (string)status["result"] == "pending"; i++)
            {
                Thread.Sleep(100);
                // The route comes from the kind and the first operationid, e.g. logs and 5 give
                // logs/5/result; the same nodes are sent with each poll.
                status = Post(kind + "/" + (int)first["operationid"] + "/result", new { servernodesEncoded = nodes });
            }
            return status;
        }

        private JObject ProcessList()
        {
            string nodes = Nodes(Node);
            return Poll("processes", Post("processes", new { servernodesEncoded = nodes }), nodes);
        }

        /// <summary>
        /// First throws if no environment in the shipped data has this id.
        /// </summary>
        private JToken Environment(string id) => _f.Data["environments"].First(e => (string)e["id"] == id);

        [Fact]
        public void ActiveProfilesListTheOpenSessionWithItsProcess()
        {
            var reply = Post("activeprofiles", new { servernodesEncoded = Nodes(Node) });
            Assert.Equal("success", (string)reply["result"]);
            // The fixture's session was opened on the first core, so its profile must report that
            // core's process id.
            Assert.Contains(reply["activeProfiles"], p => (string)p["norvedexUser"] == "Mary Brennan" && (int)p["processId"] == _f.CorePid);
        }

        [Fact]
        public void WebAccessHealthCheckDowngradesThePendingConfigurationStep()
        {
            var reply = Post("checkings/mwas", new { servernodesEncoded = Nodes(Node) });
            Assert.Equal("success", (string)reply["result"]);
            // The MWAS entry must report 2 while the Training environment's entry reports the
            // lower value 1.
            Assert.Contains(reply["checkings"], c => (string)c["name"] == "MWAS" && (int)c["result"] == 2);
            Assert.Contains(reply["checkings"], c => (string)c["name"] == "Environment Training" && (int)c["result"] == 1);
        }

        [Fact]
        public void SiteProviderHealthCheckReportsEachEnvironment()
        {
            var reply = Post("checkings/ssp", new { servernodesEncoded = Nodes(Node) });
            Assert.Equal("success", (string)reply["result"]);
            foreach (var env in _f.Data["environments"])
            {
                Assert.Contains(reply["checkings"], c => (string)c["name"] == "Environment " + (string)env["name"]);
            }
            // A node with only a site provider URL on the second core; the reply must hold a
            // single security key entry with result 0.
            var node = new { name = "n2", sspurl = _f.OtherCoreUrl + "/NorvedexSSP" };
            var wrongKey = Post("checkings/ssp", new { servernodesEncoded = Nodes(node) });
            // One tuple checks name, message and result together; Single throws unless exactly one
            // entry came back.
            Assert.Equal(("Security key", "Invalid security key", 0), ((string)wrongKey["checkings"].Single()["name"], (string)wrongKey["checkings"].Single()["message"], (int)wrongKey["checkings"].Single()["result"]));
        }

        [Fact]
        public void EnvironmentsAreThoseOfTheSiteProvider()
        {
            var reply = Get("environments");
            // Sequences are compared in order, so the API must keep the data file's order; its
            // path field is matched against the data's name.
            Assert.Equal(_f.Data["environments"].Select(e => (string)e["id"] + "=" + (string)e["name"]),
                reply["environments"].Select(e => (string)e["id"] + "=" + (string)e["path"]));
        }

        [Fact]
        public void RepositoriesAreThoseOfTheEnvironment()
        {
            var reply = Get("environments/Kq8v1Hn2Pz0E/repositories");
            Assert.Equal(Environment("Kq8v1Hn2Pz0E")["repositories"].Select(r => (string)r["name"]), reply["repositories"].Select(r => (string)r["name"]));
        }

        [Fact]
        public void TestableProfilesAreOnlyTheTestableOnes()
        {
            var reply = Get("environments/Kq8v1Hn2Pz0E/testableprofiles");
            // Profiles whose testable flag is false must be left out, the rest returned in data
            // order.
            Assert.Equal(Environment("Kq8v1Hn2Pz0E")["profiles"].Where(p => (bool)p["testable"]).Select(p => (string)p["id"]),
                reply["profiles"].Select(p => (string)p["id"]));
        }

        [Fact]
        public void LogsListIsPolledUntilItListsTheLogFolder()
        {
            string nodes = Nodes(Node);
            var reply = Poll("logs", Post("logs", new { servernodesEncoded = nodes }), nodes);
            string logs = Path.Combine(HostedProgram.Root, "stubs", "CoreServer", "data", "logs");
            var expected = new[] { "jalririo", "dotnet", "sprvs" }
                .SelectMany(folder => Directory.GetFiles(Path.Combine(logs, folder)).Select(f => folder + "/" + Path.GetFileName(f)));
            Assert.Equal("success", (string)reply["result"]);
            // Both sides are sorted, so the order the API lists files in does not matter.
            Assert.Equal(expected.OrderBy(p => p), reply["logs"].Select(l => (string)l["path"]).OrderBy(p => p));
        }

        [Theory]
        [InlineData("logs/download")]
        [InlineData("logs/systeminfo/download")]
        [InlineData("logs/all/download")]
        public void LogDownloadsArePolledUntilTheFileIsReady(string route)
        {
            string nodes = Nodes(Node);
            // logsEncoded is itself a JSON string naming one file; all three routes are polled
            // under the logs kind and must end by asking for a download.
            var reply = Poll("logs", Post(route, new { servernodesEncoded = nodes, logsEncoded = "[{\"path\":\"dotnet/Norvedex.Bridge.log\"}]" }), nodes);
            Assert.Equal("success", (string)reply["result"]);
            Assert.Equal("download", (string)reply["nextaction"]);
        }

        [Fact]
        public void ProcessListIsPolledAndJoinsTheSessionsOfEachProcess()
        {
            var reply = ProcessList();
            Assert.Equal("success", (string)reply["result"]);
            var process = reply["processes"].Single(p => (int)p["id"] == _f.CorePid);
            Assert.True((int)process["nbactiveprofiles"] >= 1);
            Assert.Contains(process["activeProfiles"], p => (string)p["norvedexUser"] == "Mary Brennan");
        }

        [Fact]
        public void ProcessDumpIsPolledUntilTheDumpIsReady()
        {
            // The dump needs the id and creationdate as the API listed them, so the process list
            // is fetched first.
            var process = ProcessList()["processes"].Single(p => (int)p["id"] == _f.CorePid);
            string nodes = Nodes(Node);
            string processes = JsonConvert.SerializeObject(new[] { new { id = (int)process["id"], creationdate = (string)process["creationdate"] } });
            var reply = Poll("processes", Post("processes/dump", new { servernodesEncoded = nodes, processesEncoded = processes }), nodes);
            Assert.Equal("success", (string)reply["result"]);
            Assert.Equal("download", (string)reply["nextaction"]);
        }

        /// <summary>
        /// The first row runs with no profile, so its result shows an empty profile line; the
        /// second passes a profile id and its result names it.
        /// </summary>
        [Theory]
        [InlineData("RDBMS", null, "Profile: \r\n")]
        [InlineData("NORVEDEX", "P1gWy4Ec8Ah6", "Profile: Administrator\r\n")]
        public void PerformanceTestRunsAsAJobAndItsResultIsDownloaded(string test, string profile, string profileLine)
        {
            string nodes = Nodes(Node);
            var launched = Post("performances/" + test + "/launch",
                new { servernodesEncoded = nodes, environmentId = "Kq8v1Hn2Pz0E", repositoryId = "Rb3mA9cT1qW0", profileId = profile });
            Assert.Equal("success", (string)launched["result"]);
            // The launch message's second line is a JSON object whose id names the job; a one-line
            // message would throw here.
            string job = (string)JObject.Parse(((string)launched["message"]).Split('\n')[1])["id"];
            string result = "";
            // Up to 50 tries 100 ms apart; the download route answers 202 while the job runs, with
            // still running in its text.
            for (int i = 0; i < 50; i++)
            {
                var response = Send(HttpMethod.Post, "performances/" + test + "/results/" + job + "/download", new { servernodesEncoded = nodes });
                Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
                result = response.Content.ReadAsStringAsync().Result;
                if (!result.Contains("still running")) break;
                Thread.Sleep(100);
            }
            Assert.Contains("Test: " + test + "\r\n", result);
            Assert.Contains("Repository: Adoc\r\n", result);
            Assert.Contains(profileLine, result);
            Assert.Contains("Result: OK", result);
        }

        [Fact]
        public void DownloadTestStreamsTheChosenFile()
        {
            // This test is not run as a job: the launch reply itself carries the chosen file's
            // content.
            var response = Send(HttpMethod.Post, "performances/DOWNLOAD/launch", new { servernodesEncoded = Nodes(Node), fileToDownload = "small.txt" });
            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
            Assert.Equal(File.ReadAllText(Path.Combine(HostedProgram.Root, "out", "wmon", "downloadfiles", "small.txt")), response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void MonitoringCertificateCheckIsNokWhenTheSigningCertificateIsNotFound()
        {
            var reply = Get("configurations/certificate");
            // The route still answers 202; the failure shows as Value NOK with a message naming
            // the missing certificate.
            Assert.Equal("NOK", (string)reply["Value"]);
            Assert.Equal("Exception from callService: UAS signing certificate NorvedexUAS not found in the LocalMachine certificate store", (string)reply["Message"]);
        }

        [Fact]
        public void ConsolesCertificateStatusIsNokWhenTheSigningCertificateIsNotFound()
        {
            // GetStringAsync throws on a non-success status, so the portal must return NOK with a
            // success code.
            var reply = JObject.Parse(Client.GetStringAsync(_f.Consoles.Url + "api/Certificate").Result);
            Assert.Equal("NOK", (string)reply["Value"]);
            Assert.Equal("Exception from callService: UAS signing certificate NorvedexUAS not found in the LocalMachine certificate store", (string)reply["Message"]);
        }

        [Theory]
        [InlineData("activeprofiles")]
        [InlineData("checkings/mwas")]
        public void AWrongSecurityKeyTakesTheErrorPath(string route)
        {
            // Both URLs point at the second core, which holds another security key.
            var node = new { name = "n2", mwasurl = _f.OtherCoreUrl + "/mwas", sspurl = _f.OtherCoreUrl + "/NorvedexSSP" };
            var reply = Post(route, new { servernodesEncoded = Nodes(node) }, HttpStatusCode.InternalServerError);
            Assert.Equal("error", (string)reply["result"]);
            // Message lines are joined with this process's Environment.NewLine: first the
            // description, then code: 401.
            Assert.StartsWith("description: Invalid security key" + System.Environment.NewLine + "code: 401" + System.Environment.NewLine, (string)reply["message"]);
        }

        [Theory]
        [InlineData("GET", "environments/nope/repositories")]
        [InlineData("GET", "environments/nope/testableprofiles")]
        [InlineData("POST", "performances/RDBMS/launch")]
        public void AnUnknownEnvironmentTakesTheErrorPath(string method, string route)
        {
            // GET routes carry the unknown id in the path and send no body; the launch posts it as
            // environmentId.
            var response = Send(new HttpMethod(method), route, method == "GET" ? null : new { servernodesEncoded = Nodes(Node), environmentId = "nope", repositoryId = "Rb3mA9cT1qW0" });
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            var reply = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("error", (string)reply["result"]);
            Assert.StartsWith("description: Unknown environment nope" + System.Environment.NewLine, (string)reply["message"]);
        }

        [Fact]
        public void LogListErrorLinesBecomeTheMessage()
        {
            // The second core has no log folder, yet the listing ends in success with no entries.
            string nodes = Nodes(new { name = "n2", sspurl = _f.OtherCoreUrl + "/NorvedexSSP" });
            var reply = Poll("logs", Post("logs", new { servernodesEncoded = nodes }), nodes);
            Assert.Equal("success", (string)reply["result"]);
            Assert.Empty(reply["logs"]);
            // Each error line becomes a message line that starts with a space and ends with a
            // newline; only the first and last are checked.
            string message = (string)reply["message"];
            Assert.StartsWith(" JALRIRIO log folder not found: ", message);
            Assert.EndsWith("\n unknown log categories 0x100004\n", message);
        }

        [Fact]
        public void TheSupervisorIsFoundFromTheFrontUrlWithoutItsTrailingSlash()
        {
            // The node has only a front URL ending in a slash, and logs must still be found
            // through it.
            string nodes = Nodes(new { name = "n3", fronturl = _f.CoreUrl + "/" });
            var reply = Poll("logs", Post("logs", new { servernodesEncoded = nodes }), nodes);
            Assert.Equal("success", (string)reply["result"]);
            Assert.NotEmpty(reply["logs"]);
        }

        [Theory]
        [InlineData("logs", "There is none server node specified")]
        [InlineData("checkings/mwas", "n1 is not a norvedex web access server")]
        [InlineData("checkings/ssp", "n1 is not a ssp server")]
        public void ANodeWithoutTheNeededUrlIsAnError(string route, string message)
        {
            // The logs row sends a node with only a name; the check rows add a front URL but
            // neither mwasurl nor sspurl. Each must answer 500 with exactly this message.
            string nodes = route == "logs" ? Nodes(new { name = "n1" }) : Nodes(new { name = "n1", fronturl = _f.CoreUrl });
            var reply = Post(route, new { servernodesEncoded = nodes }, HttpStatusCode.InternalServerError);
            Assert.Equal(message, (string)reply["message"]);
        }

        [Theory]
        [InlineData("logs")]
        [InlineData("processes")]
        public void PollingAnUnknownOperationIsAnError(string kind)
        {
            // No operation 999 was started; the reply is still 202, but with result error.
            var reply = Post(kind + "/999/result", new { servernodesEncoded = Nodes(Node) });
            Assert.Equal("error", (string)reply["result"]);
            Assert.EndsWith("(unknown task 999)", (string)reply["message"]);
        }
    }
}
