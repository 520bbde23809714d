using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

// The validators allow a call 3 seconds: the tests run one at a time, not beside the site's start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UasConfiguration.Tests
{
    /// <summary>
    /// The core stand-in, and one web host running the configuration site (023, loading 014 as its plug-in)
    /// with the sign-in server and the web site, all pointed at the stand-in: the front server the settings name.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so Core.Url is ready by the time
        /// Config is built.
        /// </summary>
        public readonly HostedProgram Core = HostedProgram.Core();
        public readonly HostedProgram Config;
        public readonly string FrontUrl;

        public Site()
        {
            Config = HostedProgram.Web("uasconfig", new Dictionary<string, string>
            {
                ["JalririoVersion"] = "V2",
                ["NorvedexSiteProvider"] = Core.Url + "/NorvedexSSP",
                ["NorvedexWebAccessProvider"] = Core.Url + "/mwas",
            }, with: new[] { "uas", "jalririo" });
            FrontUrl = new Uri(Config.Url).GetLeftPart(UriPartial.Authority);
            // The programs start at their first request, which the validators' 3-second calls should not wait for.
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                foreach (string path in new[] { "/uas/.well-known/openid-configuration", "/jalririo/" }) client.GetAsync(FrontUrl + path).Wait();
        }

        public void Dispose()
        {
            Config.Dispose();
            Core.Dispose();
        }
    }

    // The configuration site validating, publishing and diagnosing the running programs.
    public class SiteTests : IClassFixture<Site>
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private readonly Site _site;

        public SiteTests(Site site) => _site = site;

        private string Api => _site.Config.Url + "api/v1/configuration";

        /// <summary>
        /// Posts a full standalone settings document; frontUrl replaces only the front server
        /// address, which the unknown-server case uses.
        /// </summary>
        private HttpResponseMessage Save(string securityKey, string frontUrl = null) =>
            Client.PostAsync(Api, new StringContent(Settings.Standalone(frontUrl ?? _site.FrontUrl, _site.Core.Url + "/NorvedexSSP", securityKey).ToString(), Encoding.UTF8, "application/json")).Result;

        private static JObject Refusal(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // The 400 body is JSON whose Message is itself a JSON string, so it is parsed twice to
            // reach the per-field errors.
            return JObject.Parse((string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["Message"]);
        }

        [Fact]
        public void SavedSettingsReadAsAnEmptyObjectBeforeAnySave()
        {
            // Removes the saved settings, after which the API answers the literal {}; any later
            // save in another test writes the file again.
            File.Delete(Path.Combine(_site.Config.Folder, "data", "data.json"));
            Assert.Equal("{}", Client.GetStringAsync(Api).Result);
        }

        [Fact]
        public void SavingValidatesThenPublishesTheSignInServerConfig()
        {
            // A good key and the real front URL pass validation. Only then is config.json
            // published, with PublicOrigin set to the front URL and AuthenticationServerUrl set to
            // the front URL plus /uas.
            Assert.Equal(HttpStatusCode.OK, Save(FrontServer.GoodKey).StatusCode);

            var published = JObject.Parse(File.ReadAllText(Path.Combine(_site.Config.Folder, "data", "config.json")));
            Assert.Equal(_site.FrontUrl, (string)published["Authentication"]["PublicOrigin"]);
            Assert.Equal(_site.FrontUrl + "/uas", (string)published["WebServices"]["Authentication"]["AuthenticationServerUrl"]);
            var saved = JObject.Parse(Client.GetStringAsync(Api).Result);
            Assert.Equal(FrontServer.GoodKey, (string)saved["general"]["frontserver"]["securityKey"]);
        }

        [Fact]
        public void AWrongSecurityKeyOrAnUnknownFrontServerIsRefusedWith400()
        {
            // Each refusal names the failing field by its path in the settings.
            Assert.Equal("Invalid security key", (string)Refusal(Save("wrong"))["general"]["frontserver"]["securityKey"]);
            // A free port gives a front URL at which nothing answers.
            string unknown = "http://127.0.0.1:" + HostedProgram.FreePort();
            Assert.Equal("JALRIRIO Web site doesn't exist on the server 127.0.0.1", (string)Refusal(Save(FrontServer.GoodKey, unknown))["general"]["frontserver"]["frontUrl"]);
        }

        [Fact]
        public void TheEditorPageWorksOverTheConfigurationApi()
        {
            var page = Client.GetStringAsync(_site.Config.Url).Result;
            // The page embeds the API path and form fields named by setting path.
            Assert.Contains("/uasconfig/api/v1/configuration", page);
            Assert.Contains("name=\"general.frontserver.frontUrl\"", page);
        }

        [Fact]
        public void TheSummaryPageShowsTheSavedSettings()
        {
            // Saves first, because the summary shows whatever is stored and another test may have
            // deleted it.
            Save(FrontServer.GoodKey);
            var page = Client.GetStringAsync(_site.Config.Url + "Home/Download").Result;
            Assert.Contains("<td>" + _site.FrontUrl + "</td>", page);
            Assert.Contains("<li>api: http://127.0.0.1:8801</li>", page);
        }

        private string Diagnose(string log)
        {
            // Uploads the log as a multipart file field named uasLogging with the file name
            // uas.log, matching the field the diagnostic form declares.
            var form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes(log)), "uasLogging", "uas.log" } };
            return Client.PostAsync(_site.Config.Url + "Diagnostic/Diagnose", form).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void TheSignInServersOwnLogIsDiagnosedFromItsConfigurationAndErrors()
        {
            // Sends a password grant with a wrong password straight to the sign-in server, so its
            // log gains the failed-login entry the diagnosis must report.
            var token = new HttpRequestMessage(HttpMethod.Post, _site.FrontUrl + "/uas/connect/token")
            {
                Content = new StringContent("grant_type=password&username=mary&password=wrong&scope=read&environmentId=Kq8v1Hn2Pz0E", Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            token.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("JalririoAPI:secret")));
            var refused = Client.SendAsync(token).Result;
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("name=\"uasLogging\"", Client.GetStringAsync(_site.Config.Url + "Diagnostic/Index").Result);

            // Diagnoses the sign-in server's own log from its folder in the host. The report flags
            // an empty front server URL and the failed login among its sections.
            var page = Diagnose(File.ReadAllText(Path.Combine(_site.Config.Folders["uas"], "logs", "uas.log")));
            Assert.Contains("<h2>General: failed</h2>", page);
            Assert.Contains("The front server URL is empty", page);
            Assert.Contains("<h2>Provider: OK</h2>", page);
            Assert.Contains("<h2>Logging: failed</h2>", page);
            Assert.Contains("Norvedex.UAS.DataComponent.Stores.UserServiceStore", page);
            Assert.Contains("Invalid login name or password", page);
        }

        [Fact]
        public void ALogWithoutAConfigurationRecordIsNotInACorrectFormat()
        {
            // A single startup line with no configuration record makes the diagnosis stop with a
            // format error.
            var page = Diagnose("2026-05-02 10:15:00,101 [1] INFO Norvedex.UAS - UAS - Server - Startup - starting\n");
            Assert.Contains("<h2>Error: failed</h2>", page);
            Assert.Contains("Your log file is not in a correct format", page);
        }
    }
}
