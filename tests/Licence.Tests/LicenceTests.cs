using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

namespace Licence.Tests
{
    /// <summary>The licence administration API (041) on the web host, its licence server the core stand-in's, on free ports.</summary>
    public sealed class Programs : IDisposable
    {
        private readonly HostedProgram _core;
        public readonly HostedProgram Licences;

        public Programs()
        {
            _core = HostedProgram.Core();
            Licences = HostedProgram.Web("wlic", new Dictionary<string, string> { ["LicenceServer"] = _core.Url + "/licence" });
        }

        public void Dispose()
        {
            // The API is stopped before the core it calls.
            Licences.Dispose();
            _core.Dispose();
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

        /// <summary>
        /// Each row gives method, path and body sent to the API and the request line the licence
        /// server reports, e.g. DELETE api/users with two logins is forwarded as POST /RemoveUsers.
        /// </summary>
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
            // The refusal surfaces as 403 Forbidden with a JSON body whose result is refused.
            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            var refusal = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("refused", (string)refusal["result"]);
            // The message quotes the forwarded request line followed by a colon.
            Assert.Contains("request " + sent + ":", (string)refusal["message"]);
        }

        [Fact]
        public void GrantingProductsWithoutABodyFails()
        {
            // An empty string still sets a content, with nothing in it; the API answers 500 and
            // names NullReferenceException as the exception type.
            var response = Send("POST", "api/licences/L1/users/bob/products", "");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal("System.NullReferenceException", (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["ExceptionType"]);
        }
    }
}
