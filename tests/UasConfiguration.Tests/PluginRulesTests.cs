/*
 * Runs the publisher, validator, import and log diagnostic in process against one FrontServer
 * shared by the whole class, while each test instance gets its own temporary folder that Dispose
 * deletes recursively. Cluster settings with SAML2 enabled feed both the V770 JSON publish, which
 * is imported back, and the V785 INI publish. The reachability theory points the front URL at the
 * fixture's status-coded paths, and the log test reads ServerLog output using the site's error
 * definitions.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Norvedex.UAS.Web.Configuration;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Norvedex.UAS.Web.Configuration.UAS;
using Xunit;

namespace UasConfiguration.Tests
{
    // The plug-in's rules (014) and the site's log reading (023), in process.
    public class PluginRulesTests : IClassFixture<FrontServer>, IDisposable
    {
        private readonly FrontServer _front;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "uasconfig-" + Guid.NewGuid().ToString("N"));

        public PluginRulesTests(FrontServer front)
        {
            _front = front;
            Directory.CreateDirectory(_folder);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Switches the Standalone settings to Cluster with a SQL Server data component that signs
        /// in with a user id and password, then turns SAML2 on.
        /// </summary>
        private static UasSetting ClusterWithSaml2()
        {
            var json = Settings.Standalone("https://front.example", "https://front.example/NorvedexSSP", "key");
            json["general"]["topology"] = "Cluster";
            json["general"]["dataComponent"] = JObject.Parse("{ server: 'db1', database: 'uas', trustedConnection: false, userId: 'u', password: 'p' }");
            json["provider"]["saml2"]["isEnabled"] = true;
            return json.ToObject<UasSetting>();
        }

        [Fact]
        public void TheServerConfigUsesTheServersNamesAndImportsBack()
        {
            var file = Logs.Published(ClusterWithSaml2(), PublishVersion.V770, Path.Combine(_folder, "config.json"));
            var authentication = JObject.Parse(File.ReadAllText(file))["Authentication"];

            // The settings name the second CORS client 'api', yet the published value is
            // 'hopexapi', so the publisher writes its own client names rather than the editor's.
            Assert.Equal(JObject.Parse(@"{ Url: { '1': 'http://127.0.0.1:8800', '2': 'http://127.0.0.1:8801', '3': 'http://127.0.0.1:8802' },
                                           Client: { '1': 'dtpx', '2': 'hopexapi', '3': 'windows' } }"), authentication["Cors"]);
            Assert.True((bool)authentication["Provider"]["Saml2"]["WantAssertionSigned"]);
            Assert.True((bool)authentication["Client"]["JalririoWindows"]["Enabled"]);
            Assert.Equal("Norvedex.UAS.DataComponent.SqlServer.IdentityServerFactoryFabric", (string)authentication["DataComponentType"]);
            Assert.Equal("Server=db1;Database=uas;User Id=u;Password=p;", (string)authentication["DataComponentParameters"]);

            // The import should give back the cluster topology, the SQL credentials parsed out of
            // the connection string, and the SAML2 and Microsoft values; UseHttps comes back true
            // even though the settings sent false with an https front address.
            var imported = new ImportProcess("https://front.example/NorvedexSSP", "key").Import(authentication.ToString());
            Assert.Equal("Cluster", imported.General.Topology);
            Assert.Equal(new[] { "db1", "uas", "u", "p" }, new[] { imported.General.DataComponent.Server, imported.General.DataComponent.Database, imported.General.DataComponent.UserId, imported.General.DataComponent.Password });
            Assert.True(imported.General.Frontserver.UseHttps);
            Assert.Equal("V2", imported.General.JalririoVersion);
            var saml2 = imported.Provider.Saml2;
            Assert.True(saml2.IsEnabled && saml2.WantAssertionSigned);
            Assert.Equal(TimeSpan.FromDays(1), saml2.MetadataCacheDuration);
            Assert.Equal(("urn:adfs", "it@example.com", "https://example.com"), (saml2.EntityId, saml2.ContactPerson.ContactEmail, saml2.Organization.Url));
            Assert.Equal("ms-id", imported.Provider.Microsoft.ClientId);
            Assert.True(imported.Provider.Jalririo.IsEnabled);
        }

        [Fact]
        public void TheIniSectionFollowsTheFieldListAndStopsAtADisabledSection()
        {
            // V785 writes megasite.ini instead of JSON; Microsoft is disabled in these settings,
            // and no Provider.Cas or Provider.Microsoft line may appear, while RequireSsl=0
            // follows useHttps false.
            Logs.Published(ClusterWithSaml2(), PublishVersion.V785, Path.Combine(_folder, "megasite.ini"));
            var lines = File.ReadAllLines(Path.Combine(_folder, "megasite.ini"));

            Assert.Equal("[Authentication]", lines[0]);
            Assert.Contains("PublicOrigin=https://front.example", lines);
            Assert.Contains("RequireSsl=0", lines);
            Assert.Contains("Provider.Saml2.WantAssertionSigned=1", lines);
            Assert.Contains("Cors.Client.2=hopexapi", lines);
            Assert.Contains("Provider.Saml2.Enabled=1", lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("Provider.Cas.") || l.StartsWith("Provider.Microsoft."));
        }

        [Theory]
        [InlineData("405-200", true)]
        [InlineData("500-200", true)]
        [InlineData("403-403", true)]
        [InlineData("404-200", false)]
        [InlineData("500-500", false)]
        public void AnAddressIsReachableOn2xxOr403WithGetTriedAfterAHead500Or405(string statuses, bool reachable)
        {
            // The front URL ends in the '{head}-{get}' segment, so the fixture answers HEAD with
            // the first status and GET with the second. For example, '405-200' fails on HEAD, then
            // GET returns 200, so the address is reachable, while '404-200' is unreachable.
            var settings = Settings.Standalone(_front.Url + "/" + statuses, _front.Core.Url + "/NorvedexSSP", FrontServer.GoodKey).ToObject<UasSetting>();
            dynamic result = new JObject();

            Assert.Equal(reachable, (bool)new UasValidator().CheckGeneral(settings, result));
            // When the check fails, the validator writes a message under
            // general.frontserver.frontUrl; on success that entry is absent, and the dynamic
            // lookup gives null.
            Assert.Equal(reachable, result.general.frontserver.frontUrl == null);
        }

        [Fact]
        public void LogRecordsGiveTheConfigurationAndTheErrorsWithTheirFixes()
        {
            var log = Path.Combine(_folder, "uas.log");
            File.WriteAllText(log, Logs.ServerLog(_front.Url, _front.Core.Url + "/NorvedexSSP"));

            var sections = new LoggingDiagnostic(log, Path.Combine(Logs.SiteData, "errorDefinition.json")).Analyze().ToList();

            Assert.Equal(new[] { "General", "Provider", "Logging" }, sections.Select(s => s.SectionName));
            Assert.True(sections[0].IsSuccess, sections[0].ErrorMessage);
            // The Logging section's ErrorMessage is a JSON array of JSON strings, so it is parsed
            // twice; the category and message keep the spaces that surround the ' - ' separators
            // in the record.
            var error = JObject.Parse(JArray.Parse(sections[2].ErrorMessage).Single().Value<string>());
            Assert.Equal(("ERROR", " UAS Error ", " Cannot find any instance of type Norvedex.UAS.Foo "), ((string)error["namelevel"], (string)error["category"], (string)error["message"]));
            Assert.StartsWith("{\"detail\": \"a-b\"}", (string)error["moredetails"]);
            Assert.StartsWith("The DataComponentType of config.json", sections[2].WarningMessage.Single());
        }
    }
}
