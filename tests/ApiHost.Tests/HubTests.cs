/*
 * Drives the SignalR hubs over plain HTTP. ApiClient negotiates a connection id, posts hub
 * invocations to signalr/send, and reads the hubs' callbacks from signalr/poll. A job is started
 * first. It is then waited for and fetched using the job id taken from the StartExportFinished
 * callback. The tests check the order and the text of the collected callbacks. The token and the
 * profile route travel inside the request object rather than in an Authorization header.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiHost.Tests
{
    /// <summary>The dataset, export and import hubs over SignalR: each step's outcome is called back on the caller's connection.</summary>
    [Collection("api")]
    public class HubTests
    {
        private readonly ApiFixture _fixture;

        public HubTests(ApiFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Builds the hub argument: the fixed profile ids, the token and the connection id, with
        /// the public properties of more merged on top. For example, new { objects = "Billing" }
        /// adds an objects field.
        /// </summary>
        private static JObject Request(string token, string connectionId, object more = null)
        {
            var request = new JObject
            {
                ["EnvironmentId"] = ApiFixture.Production, ["RepositoryId"] = ApiFixture.Adoc, ["ProfileId"] = ApiFixture.Administrator,
                ["Token"] = token, ["ConnectionId"] = connectionId
            };
            // Merge adds or replaces properties by name, so more can also override one of the base
            // fields.
            if (more != null) request.Merge(JObject.FromObject(more));
            return request;
        }

        [Fact]
        public void DatasetHub_StartsWaitsAndGivesTheResult()
        {
            using (var client = new ApiClient(_fixture.Api))
            {
                string connection = client.Connect(), token = _fixture.Token();
                // GetConnectionId returns the caller's own connection id in the R field of the
                // reply.
                Assert.Equal(connection, (string)client.Invoke(connection, "DatasetHub", "GetConnectionId")["R"]);

                client.Invoke(connection, "DatasetHub", "StartExport", Request(token, connection, new { datasetId = "Applications", regenerate = true }));
                // Single also asserts that starting produced exactly one callback. Its text after
                // the prefix is the job id used by the next calls.
                string started = client.Poll(connection).Single();
                Assert.StartsWith("StartExportFinished: ", started);
                var job = Request(token, connection, new { Parameter = started.Substring("StartExportFinished: ".Length) });
                client.Invoke(connection, "DatasetHub", "WaitExportResult", job);
                // Both calls are made before polling, so their callbacks are read together in call
                // order: the status first, then the result.
                client.Invoke(connection, "DatasetHub", "GetExportResult", job);

                var calls = client.Poll(connection);
                Assert.StartsWith("CheckStatusFinished: {\"job_status\":\"TERMINATED\"", calls[0]);
                Assert.Equal("Applications", (string)JObject.Parse(calls[1].Substring("GetResultFinished: ".Length))["dataset"]);
            }
        }

        [Fact]
        public void ExportHub_StartsWaitsAndGivesTheResult_OrReportsTheFailure()
        {
            using (var client = new ApiClient(_fixture.Api))
            {
                string connection = client.Connect(), token = _fixture.Token();
                var calls = new System.Collections.Generic.List<string>();
                // One good and one unknown object list run on the same connection. Each poll
                // drains that round's callbacks, so calls ends as: 0 Billing's status, 1 its
                // result, 2 the failed job's status, 3 its failed result, 4 the bad-token start
                // below.
                foreach (string objects in new[] { "Billing", "Nothing" })
                {
                    client.Invoke(connection, "ExportHub", "StartExport", Request(token, connection, new { objects }));
                    var job = Request(token, connection, new { Parameter = client.Poll(connection).Single().Substring("StartExportFinished: ".Length) });
                    client.Invoke(connection, "ExportHub", "WaitExportResult", job);
                    client.Invoke(connection, "ExportHub", "GetExportResult", job);
                    calls.AddRange(client.Poll(connection));
                }
                // An unknown token makes the start itself fail, and this is reported as the fifth
                // callback.
                client.Invoke(connection, "ExportHub", "StartExport", Request("no-such-token", connection, new { objects = "Billing" }));
                calls.AddRange(client.Poll(connection));

                Assert.StartsWith("GetResultFinished: <?xml version=\"1.0\" encoding=\"utf-8\"?><export repository=\"Adoc\"", calls[1]);
                // A job that ends in error still reaches TERMINATED; only the reason inside
                // job_info tells it apart from a successful one.
                Assert.StartsWith("CheckStatusFinished: {\"job_status\":\"TERMINATED\",\"job_info\":{\"reason\":\"ERROR\"", calls[2]);
                Assert.Contains("Unknown object Nothing", calls[3]);
                Assert.StartsWith("GetResultFailed: ", calls[3]);
                Assert.StartsWith("StartExportFailed: ", calls[4]);
            }
        }

        [Fact]
        public void ImportHub_ReportsTheFailuresOfAnUnknownJob()
        {
            using (var client = new ApiClient(_fixture.Api))
            {
                string connection = client.Connect();
                // No job is ever started; only the made-up job id is sent to both import methods.
                var job = Request(_fixture.Token(), connection, new { Parameter = "no-such-job" });
                client.Invoke(connection, "ImportHub", "CheckImportFile", job);
                client.Invoke(connection, "ImportHub", "GetRejectFile", job);

                var calls = client.Poll(connection);
                // Only the method name before the first colon is compared, in call order.
                Assert.Equal(new[] { "CheckStatusFailed", "GetRejectFileFailed" }, calls.Select(c => c.Split(':')[0]));
                Assert.All(calls, c => Assert.Contains("Unknown job no-such-job", c));
            }
        }
    }
}
