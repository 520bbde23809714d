using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ApiHost.Tests
{
    /// <summary>
    /// The core stand-in on a free port (its shipped data, the sign-in server's address changed), the sign-in server
    /// (out/uas) and the API host (out/jalririoapi, file mode) on the web host with their settings pointed at them; the
    /// API host's bin/config.json is changed before its first request starts it.
    /// </summary>
    public sealed class ApiFixture : IDisposable
    {
        public const string Production = "Kq8v1Hn2Pz0E", Adoc = "Rb3mA9cT1qW0", Administrator = "P1gWy4Ec8Ah6";
        public const string CoreKey = "7F3A9C21B4D84E6A";
        public readonly string CoreUrl, UasUrl;
        public readonly HostedProgram Uas, Api;
        private readonly HostedProgram _core;
        private readonly string _coreData = Path.Combine(Path.GetTempPath(), "norvedex-apicore-" + Guid.NewGuid().ToString("N"));

        public ApiFixture()
        {
            int corePort = HostedProgram.FreePort(), uasPort = HostedProgram.FreePort();
            UasUrl = "http://127.0.0.1:" + uasPort + "/uas";
            Directory.CreateDirectory(_coreData);
            string data = File.ReadAllText(Path.Combine(HostedProgram.Root, "stubs", "CoreServer", "bin", "Debug", "net48", "data", "core.json"));
            File.WriteAllText(Path.Combine(_coreData, "core.json"), data.Replace("http://127.0.0.1:8800/uas", UasUrl));
            _core = HostedProgram.Core(corePort, Path.Combine(_coreData, "core.json"));
            CoreUrl = _core.Url;
            Uas = HostedProgram.Web("uas", CoreSettings(), uasPort);
            Api = StartApi("File");
            // The sign-in server's clients name the API host's addresses; its first request reads them.
            string uasConfig = Path.Combine(Uas.Folder, "bin", "config.json");
            File.WriteAllText(uasConfig, File.ReadAllText(uasConfig).Replace("http://127.0.0.1:8800/jalririoapi/", Api.Url));
        }

        private Dictionary<string, string> CoreSettings() => new Dictionary<string, string>
        {
            ["NorvedexSiteProvider"] = CoreUrl + "/NorvedexSSP",
            ["NorvedexWebAccessProvider"] = CoreUrl + "/mwas",
        };

        /// <summary>An API host in this configuration mode, its config.json naming the fixture's sign-in server.</summary>
        public HostedProgram StartApi(string configurationMode)
        {
            var settings = CoreSettings();
            settings["ConfigurationMode"] = configurationMode;
            var api = HostedProgram.Web("jalririoapi", settings);
            string file = Path.Combine(api.Folder, "bin", "config.json");
            var config = JObject.Parse(File.ReadAllText(file));
            config["WebServices"]["Authentication"]["AuthenticationServerUrl"] = UasUrl;
            File.WriteAllText(file, config.ToString());
            return api;
        }

        /// <summary>An access token of mary in Production for these scopes, from the sign-in server.</summary>
        public string Token(string scopes = "openid jalririo read write")
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("JalririoAPI:secret")));
                var reply = client.PostAsync(UasUrl + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "password", ["username"] = "mary", ["password"] = "Spring-2024", ["scope"] = scopes, ["environmentId"] = Production
                })).Result.Content.ReadAsStringAsync().Result;
                return (string)JObject.Parse(reply)["access_token"] ?? throw new InvalidOperationException("no token: " + reply);
            }
        }

        /// <summary>The supervision events the core's site provider has received (the monitor snapshots among them).</summary>
        public int SupervisionEvents()
        {
            using (var client = new HttpClient())
            {
                var diag = JObject.Parse(client.GetStringAsync(CoreUrl + "/NorvedexSSP/diag.mgsp?skey=" + CoreKey).Result);
                return int.Parse(((string)diag["Steps"].First(s => (string)s["name"] == "Supervision")["message"]).Split(' ')[0]);
            }
        }

        /// <summary>The web access server's system information (its settings and open sessions).</summary>
        public string WebAccessInformation()
        {
            using (var client = new HttpClient())
            {
                return client.PostAsync(CoreUrl + "/mwas/CallService.mwas?skey=" + CoreKey, new StringContent("##TOK##NorvedexSystemInformation##CTX####DATA####USR##")).Result
                    .Content.ReadAsStringAsync().Result;
            }
        }

        public void Dispose()
        {
            Api.Dispose();
            Uas.Dispose();
            _core.Dispose();
            try { Directory.Delete(_coreData, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }

    /// <summary>A client of the API host: its requests with a bearer token (or another Authorization header), and the SignalR transport.</summary>
    public class ApiClient : IDisposable
    {
        public readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private readonly string _url;

        public ApiClient(HostedProgram api, string scheme = null, string parameter = null)
        {
            _url = api.Url;
            if (scheme != null) Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, parameter);
        }

        public static string Profile(string version = "v1") =>
            "restapi/" + version + "/environments/" + ApiFixture.Production + "/repositories/" + ApiFixture.Adoc + "/profiles/" + ApiFixture.Administrator;

        public HttpResponseMessage Get(string path) => Http.GetAsync(_url + path).Result;

        public HttpResponseMessage Post(string path, HttpContent content) => Http.PostAsync(_url + path, content).Result;

        public static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        public JToken Json(string path)
        {
            var response = Get(path);
            Assert.True(response.IsSuccessStatusCode, path + ": " + (int)response.StatusCode + " " + Text(response));
            return JToken.Parse(Text(response));
        }

        public string Connect() => (string)JObject.Parse(Text(Get("signalr/negotiate")))["ConnectionId"];

        /// <summary>Invokes a hub method for the connection; its reply ({"R": result} or {"E": error}).</summary>
        public JObject Invoke(string connectionId, string hub, string method, params object[] args)
        {
            var data = new JObject { ["H"] = hub, ["M"] = method, ["A"] = JArray.FromObject(args), ["I"] = 0 };
            var content = new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = data.ToString() });
            return JObject.Parse(Text(Post("signalr/send?connectionId=" + connectionId, content)));
        }

        /// <summary>The calls the hubs made to the connection since the last poll: "Method: first argument" each.</summary>
        public List<string> Poll(string connectionId) =>
            JObject.Parse(Text(Get("signalr/poll?connectionId=" + connectionId)))["M"].Select(m => (string)m["M"] + ": " + (string)m["A"][0]).ToList();

        public void Dispose() => Http.Dispose();
    }
}
