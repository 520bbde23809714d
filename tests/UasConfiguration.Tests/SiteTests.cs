using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

namespace UasConfiguration.Tests
{
    public class Site : IDisposable
    {
        public readonly FrontServer Front = new FrontServer();
        public readonly HostedProgram Config = HostedProgram.Web("uasconfig", new Dictionary<string, string> { ["JalririoVersion"] = "V2" });

        public void Dispose()
        {
            Config.Dispose();
            Front.Dispose();
        }
    }

    // The configuration site (023, loading 014 as its plug-in) on the web host; the front server and
    // the site provider it validates against are the tests' FrontServer.
    public class SiteTests : IClassFixture<Site>
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private readonly Site _site;

        public SiteTests(Site site) => _site = site;

        private string Api => _site.Config.Url + "api/v1/configuration";

        private HttpResponseMessage Save(string securityKey) =>
            Client.PostAsync(Api, new StringContent(Settings.Standalone(_site.Front.Url, _site.Front.Url + "/NorvedexSSP", securityKey).ToString(), Encoding.UTF8, "application/json")).Result;

        [Fact]
        public void SavedSettingsReadAsAnEmptyObjectBeforeAnySave()
        {
            File.Delete(Path.Combine(_site.Config.Folder, "data", "data.json"));
            Assert.Equal("{}", Client.GetStringAsync(Api).Result);
        }

        [Fact]
        public void SavingValidatesThenPublishesTheSignInServerConfig()
        {
            Assert.Equal(HttpStatusCode.OK, Save(FrontServer.GoodKey).StatusCode);

            var published = JObject.Parse(File.ReadAllText(Path.Combine(_site.Config.Folder, "data", "config.json")));
            Assert.Equal(_site.Front.Url, (string)published["Authentication"]["PublicOrigin"]);
            Assert.Equal(_site.Front.Url + "/uas", (string)published["WebServices"]["Authentication"]["AuthenticationServerUrl"]);
            var saved = JObject.Parse(JToken.Parse(Client.GetStringAsync(Api).Result).Value<string>());
            Assert.Equal(FrontServer.GoodKey, (string)saved["general"]["frontserver"]["securityKey"]);
        }

        [Fact]
        public void AWrongSecurityKeyGivesTheValidatorsErrorTreeWith400()
        {
            var response = Save("wrong");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var tree = JObject.Parse((string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["Message"]);
            Assert.Equal("Invalid security key", (string)tree["general"]["frontserver"]["securityKey"]);
        }

        [Fact]
        public void TheEditorPageWorksOverTheConfigurationApi()
        {
            var page = Client.GetStringAsync(_site.Config.Url).Result;
            Assert.Contains("/uasconfig/api/v1/configuration", page);
            Assert.Contains("name=\"general.frontserver.frontUrl\"", page);
        }

        [Fact]
        public void TheSummaryPageShowsTheSavedSettings()
        {
            Save(FrontServer.GoodKey);
            var page = Client.GetStringAsync(_site.Config.Url + "Home/Download").Result;
            Assert.Contains("<td>" + _site.Front.Url + "</td>", page);
            Assert.Contains("<li>api: http://127.0.0.1:8801</li>", page);
        }

        private string Diagnose(string log)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes(log)), "uasLogging", "uas.log" } };
            return Client.PostAsync(_site.Config.Url + "Diagnostic/Diagnose", form).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void AnUploadedLogIsDiagnosedFromItsConfigurationAndErrors()
        {
            Assert.Contains("name=\"uasLogging\"", Client.GetStringAsync(_site.Config.Url + "Diagnostic/Index").Result);
            var page = Diagnose(Logs.ServerLog(_site.Front.Url));
            Assert.Contains("<h2>General: OK</h2>", page);
            Assert.Contains("<h2>Provider: OK</h2>", page);
            Assert.Contains("<h2>Logging: failed</h2>", page);
            Assert.Contains("publish the configuration again", page);
        }

        [Fact]
        public void ALogWithoutAConfigurationRecordIsNotInACorrectFormat()
        {
            var page = Diagnose("2026-05-02 10:15:00,101 [1] INFO Norvedex.UAS - UAS - Server - Startup - starting\n");
            Assert.Contains("<h2>Error: failed</h2>", page);
            Assert.Contains("Your log file is not in a correct format", page);
        }
    }
}
