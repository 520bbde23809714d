using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

namespace Licence.Tests
{
    /// <summary>The licence administration API (041) on the web host, its licence server the core stand-in's, on free ports.</summary>
    public sealed class Programs : IDisposable
    {
        private readonly Process _core;
        public readonly HostedProgram Licences;

        public Programs()
        {
            int port = HostedProgram.FreePort();
            string exe = Path.Combine(HostedProgram.Root, "stubs", "CoreServer", "bin", "Debug", "net48", "CoreServer.exe");
            _core = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            _core.OutputDataReceived += (s, e) => { };
            _core.BeginOutputReadLine();
            for (int i = 0; i < 300; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            Licences = HostedProgram.Web("wlic", new Dictionary<string, string> { ["LicenceServer"] = "http://127.0.0.1:" + port + "/licence" });
        }

        public void Dispose()
        {
            Licences.Dispose();
            try { _core.Kill(); _core.WaitForExit(5000); } catch (InvalidOperationException) { }
        }
    }

    // Each route runs through the program's own Startup (owin:AppStartup) on the web host and ends at the
    // licence server, which refuses whatever it is sent; the API answers with that refusal.
    public class LicenceTests : IClassFixture<Programs>
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Programs _programs;

        public LicenceTests(Programs programs) => _programs = programs;

        private HttpResponseMessage Send(string method, string path, string json)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), _programs.Licences.Url + path);
            if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return Client.SendAsync(request).Result;
        }

        [Theory]
        [InlineData("GET", "api/users", null, "POST /GetUsers")]
        [InlineData("GET", "api/users/bob/licence", null, "POST /GetUserLicence")]
        [InlineData("DELETE", "api/users", "{\"logins\":[\"bob\",\"ann\"]}", "POST /RemoveUsers")]
        [InlineData("GET", "api/licences/L1/users/bob/products", null, "POST /GetUserProducts")]
        [InlineData("POST", "api/licences/L1/users/bob/products", "{\"Codes\":[\"P1\",\"P2\"]}", "POST /AddUserProducts")]
        [InlineData("DELETE", "api/licences/L1/users/bob/products", "{\"Codes\":[\"P1\"]}", "POST /RemoveUserProducts")]
        [InlineData("GET", "api/operation/42", null, "GET /operation/42")]
        public void EachJobReturnsTheLicenceServersRefusal(string method, string path, string json, string sent)
        {
            var response = Send(method, path, json);
            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            var refusal = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("refused", (string)refusal["result"]);
            Assert.Contains("request " + sent + ":", (string)refusal["message"]);
        }

        [Fact]
        public void GrantingProductsWithoutABodyFails()
        {
            var response = Send("POST", "api/licences/L1/users/bob/products", "");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal("System.NullReferenceException", (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["ExceptionType"]);
        }
    }
}
