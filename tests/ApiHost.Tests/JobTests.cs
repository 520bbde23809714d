/*
 * Runs the API host's export, dataset and import routes with a bearer token holding the default
 * scopes, and checks their JSON, XML and error replies. The asynchronous routes return a job id.
 * The tests poll that job's status route until it reports TERMINATED, then read its result route.
 * The synchronous routes answer in one request. The last test calls the hex conversion helper
 * directly, without the host.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Norvedex.WebServices.ImportExport.Controllers.Helpers;
using Xunit;

namespace ApiHost.Tests
{
    /// <summary>The export, dataset and import jobs through the API host, run by the core stand-in's job macros.</summary>
    [Collection("api")]
    public class JobTests
    {
        private readonly ApiFixture _fixture;

        public JobTests(ApiFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// A new client with a freshly issued token on each call; the caller disposes it.
        /// </summary>
        private ApiClient Client() => new ApiClient(_fixture.Api, "Bearer", _fixture.Token());

        /// <summary>
        /// Asks for the status again and again, without pausing, until job_status is TERMINATED.
        /// Json asserts that each reply is a success, so a failing status route ends the test
        /// instead of looping.
        /// </summary>
        private static JToken WaitTerminated(ApiClient client, string statusPath)
        {
            JToken status;
            do { status = client.Json(statusPath); } while ((string)status["job_status"] != "TERMINATED");
            return status;
        }

        [Fact]
        public void Export_StartStatusResult()
        {
            using (var client = Client())
            {
                var started = client.Json(ApiClient.Profile() + "/export?objects=O1aPq2Lm3Nb0,Payroll&format=XML");
                string job = ApiClient.Profile() + "/export/job/" + (string)started["job_id"];
                // Besides the job id, the start reply carries a session token.
                Assert.False(string.IsNullOrEmpty((string)started["JalririoSessionToken"]));

                var status = WaitTerminated(client, job);
                var result = XElement.Parse(ApiClient.Text(client.Get(job + "/result")));

                // A finished job reports DONE and the number of objects written. Two objects were
                // asked for, and the result names two.
                Assert.Equal("DONE", (string)status["job_info"]["reason"]);
                Assert.Equal(2, (int)status["job_info"]["nb_objects_written"]);
                Assert.Equal(new[] { "Billing", "Payroll" }, result.Elements("object").Select(o => (string)o.Attribute("name")));
            }
        }

        [Fact]
        public void SyncExport_ReturnsTheXml_OrTheFailureThatEndedTheJob()
        {
            using (var client = Client())
            {
                var export = client.Get(ApiClient.Profile() + "/syncexport?objects=Finance");
                var unknown = client.Get(ApiClient.Profile() + "/syncexport?objects=Nothing");

                // A successful reply is typed as XML. An unknown object makes the sync route
                // answer 400, with the failure that ended the job in its body.
                Assert.Equal("application/xml", export.Content.Headers.ContentType.MediaType);
                Assert.Equal("Org-Unit", (string)XElement.Parse(ApiClient.Text(export)).Element("object").Attribute("type"));
                Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
                Assert.Contains("Unknown object Nothing", ApiClient.Text(unknown));
            }
        }

        [Fact]
        public void Dataset_StartStatusResultV1AndV2()
        {
            using (var client = Client())
            {
                // The job route is built from the job_id in the start reply.
                string job = ApiClient.Profile() + "/datasets/S1aAp2Ds3Ap0/job/" + (string)client.Json(ApiClient.Profile() + "/datasets/S1aAp2Ds3Ap0")["job_id"];
                Assert.Equal("DONE", (string)WaitTerminated(client, job)["job_info"]["reason"]);

                var v1 = client.Json(job + "/result");
                var v2 = client.Json(job.Replace("restapi/v1", "restapi/v2") + "/result");

                // v1 returns the result as a JSON string that holds the document, while v2 returns
                // the document itself. Parsing the v1 string and printing both without formatting
                // must give the same text.
                Assert.Equal(JTokenType.String, v1.Type);
                Assert.Equal(v2.ToString(Newtonsoft.Json.Formatting.None), JToken.Parse((string)v1).ToString(Newtonsoft.Json.Formatting.None));
                // The second column of each v2 row holds the object name.
                Assert.Equal(new[] { "Billing", "Payroll" }, v2["rows"].Select(r => (string)r[1]));
            }
        }

        [Fact]
        public void SyncDataset_V1GivesTheTextV2TheJson_RegeneratedUnlessAskedNot()
        {
            using (var client = Client())
            {
                // The three calls run in order. v2 regenerates the dataset. v1 with
                // regenerate=false returns the stored copy with the same generated time. The next
                // v2 call regenerates again, so its time differs.
                var v2 = client.Json(ApiClient.Profile("v2") + "/datasets/Applications/syncexport");
                var kept = JToken.Parse((string)client.Json(ApiClient.Profile() + "/datasets/Applications/syncexport?regenerate=false"));
                var regenerated = client.Json(ApiClient.Profile("v2") + "/datasets/Applications/syncexport");

                Assert.Equal("Applications", (string)v2["dataset"]);
                Assert.Equal((System.DateTime)v2["generated"], (System.DateTime)kept["generated"]);
                Assert.NotEqual((System.DateTime)v2["generated"], (System.DateTime)regenerated["generated"]);
                // For an unknown dataset name, the error text includes that name.
                Assert.Contains("Unknown dataset Nope", ApiClient.Text(client.Get(ApiClient.Profile("v2") + "/datasets/Nope/syncexport")));
            }
        }

        [Fact]
        public void SyncImport_ImportsTheFile_AndReturnsItsRejects()
        {
            using (var client = Client())
            {
                // Sends the XML as the file part of a multipart form.
                HttpResponseMessage Import(string xml) => client.Post(ApiClient.Profile() + "/syncimport",
                    new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes(xml)), "file", "objects.xml" } });

                var clean = Import("<objects><object type=\"Application\" name=\"Ledger\"/></objects>");
                // Three objects: a valid one, one with an unknown type, and one with no name. Only
                // the last two come back as reject elements, in document order.
                var rejected = Import("<objects><object type=\"Process\" name=\"Closing\"/><object type=\"Spaceship\" name=\"Rocket\"/><object type=\"Process\"/></objects>");

                Assert.Equal("Done without rejects", (string)JObject.Parse(ApiClient.Text(clean))["message"]);
                var rejects = XElement.Parse(ApiClient.Text(rejected)).Elements("reject").ToList();
                Assert.Equal(new[] { "Unknown object type Spaceship", "The object has no name" }, rejects.Select(r => (string)r.Attribute("reason")));
                // A later sync export finds the imported Ledger object.
                Assert.Contains("name=\"Ledger\"", ApiClient.Text(client.Get(ApiClient.Profile() + "/syncexport?objects=Ledger,Closing")));
            }
        }

        [Fact]
        public void HexContent_IsDecodedAsUtf8()
        {
            // The expected text holds characters outside ASCII, so the test passes only if the
            // bytes are decoded as UTF-8 rather than one character per byte.
            Assert.Equal("<a>é€</a>", ConversionHelper.HexStringToString("3C613EC3A9E282AC3C2F613E"));
        }
    }
}
