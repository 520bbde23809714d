/*
 * Starts two web programs once for the whole test class through the Programs fixture, then sends
 * real HTTP requests to them and checks status codes and JSON bodies. Programs builds both
 * HostedProgram instances in its field initializers, so both run before the first test, and xUnit
 * disposes the fixture after the last one. The consoles portal is given a site provider address
 * that its calls cannot reach, and the certificate test depends on that failure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

namespace Monitoring.Tests
{
    public class Programs : IDisposable
    {
        /// <summary>
        /// The dictionary is handed to HostedProgram.Web along with the program name; the
        /// NorvedexSiteProvider entry is the address the certificate test expects to fail.
        /// </summary>
        public readonly HostedProgram Consoles = HostedProgram.Web("webconsoles", new Dictionary<string, string>
        {
            ["Monitoring"] = "",
            ["NorvedexSiteProvider"] = "http://127.0.0.1:1/NorvedexSSP",
        });

        /// <summary>
        /// This is the relative folder the download listing reads; small.txt must exist in it for
        /// the download test to pass.
        /// </summary>
        public readonly HostedProgram Monitor = HostedProgram.Web("wmon", new Dictionary<string, string>
        {
            ["downloadTestFilesPath"] = "042_wmon/site/downloadfiles",
        });

        public void Dispose()
        {
            Consoles.Dispose();
            Monitor.Dispose();
        }
    }

    // The consoles portal (043) and the monitoring API (042) on the web host, without the core stand-in.
    public class ProgramTests : IClassFixture<Programs>
    {
        /// <summary>
        /// One client serves every test and both programs; it is static and never disposed.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly Programs _programs;

        public ProgramTests(Programs programs) => _programs = programs;

        /// <summary>
        /// Blocks on the send and attaches a UTF-8 JSON body only when json is given. Error
        /// statuses come back as responses rather than as exceptions.
        /// </summary>
        private static HttpResponseMessage Send(HttpMethod method, string url, string json = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (json != null) request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            return Client.SendAsync(request).Result;
        }

        [Fact]
        public void ConsoleLinksKeepTheirIdsAndSkipAnUnsetOne()
        {
            var links = JArray.Parse(Send(HttpMethod.Get, _programs.Consoles.Url + "api/Urls").Content.ReadAsStringAsync().Result);
            Assert.Equal(2, links.Count);
            // The second link keeps id 3 although only two links come back, so ids are not
            // renumbered after the unset one is skipped.
            Assert.Equal(3, (int)links[1]["Id"]);
            Assert.Equal("http://127.0.0.1:8800/wlic", (string)links[1]["Url"]);
        }

        [Fact]
        public void CertificateStatusIsNokWhenTheSiteProviderCannotBeReached()
        {
            var status = JObject.Parse(Send(HttpMethod.Get, _programs.Consoles.Url + "api/Certificate").Content.ReadAsStringAsync().Result);
            Assert.Equal("NOK", (string)status["Value"]);
            Assert.StartsWith("Exception from callService", (string)status["Message"]);
        }

        [Fact]
        public void MonitoringConfigurationListsPortalAndRights()
        {
            var response = Send(HttpMethod.Get, _programs.Monitor.Url + "api/wmon/v1/configurations");
            // The configuration listing answers a GET with 202 Accepted, not 200.
            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
            var items = JArray.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("PortalURL", (string)items[0]["Name"]);
            Assert.Equal("admin", (string)items[1]["Value"]);
            var rights = JObject.Parse(Send(HttpMethod.Get, _programs.Monitor.Url + "api/wmon/v1/configurations/rights").Content.ReadAsStringAsync().Result);
            Assert.Equal("admin", (string)rights["Value"]);
        }

        [Fact]
        public void DownloadTestFilesAreListedFromTheFolderWithTheirMimeType()
        {
            var files = JObject.Parse(Send(HttpMethod.Get, _programs.Monitor.Url + "api/wmon/v1/performances/DOWNLOAD/files").Content.ReadAsStringAsync().Result);
            Assert.Equal("success", (string)files["result"]);
            Assert.Contains(files["files"], f => (string)f["name"] == "small.txt" && (string)f["mime"] == "text/plain");
        }

        [Fact]
        public void AHealthCheckReportsAnErrorWhenTheNodeDoesNotAnswer()
        {
            // servernodesEncoded is a string that holds a JSON array, hence the double escaping.
            // The node's sspurl is the same unreachable address, which gives 500 with result
            // error.
            var response = Send(HttpMethod.Post, _programs.Monitor.Url + "api/wmon/v1/checkings/ssp",
                "{\"servernodesEncoded\":\"[{\\\"name\\\":\\\"n1\\\",\\\"sspurl\\\":\\\"http://127.0.0.1:1/NorvedexSSP\\\"}]\"}");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal("error", (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["result"]);
        }
    }
}
