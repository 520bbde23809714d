using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Norvedex.UAS.Web.Configuration.UAS;

namespace UasConfiguration.Tests
{
    /// <summary>
    /// A sign-in server log at DEBUG level: its site provider records, an error, and the dump of the
    /// authentication configuration that the publisher wrote for these settings (secrets left out,
    /// as the server leaves them out), last.
    /// </summary>
    public static class Logs
    {
        /// <summary>The site's data files (PublishSettings.json, errorDefinition.json).</summary>
        public static readonly string SiteData = Path.Combine(Norvedex.Tests.HostedProgram.Root, "023_NorvedexUASWebConfiguration", "site", "data");

        /// <summary>
        /// Returns the path it was given, so a caller can pass the publish straight into
        /// File.ReadAllText; the publisher's template is the site's PublishSettings.json.
        /// </summary>
        public static string Published(UasSetting settings, PublishVersion version, string file)
        {
            new UasPublisher().Execute(settings, version, Path.Combine(SiteData, "PublishSettings.json"), file);
            return file;
        }

        public static string ServerLog(string frontUrl, string sspUrl)
        {
            var settings = Settings.Standalone(frontUrl, sspUrl, FrontServer.GoodKey).ToObject<UasSetting>();
            var file = Path.GetTempFileName();
            var authentication = (JObject)JObject.Parse(File.ReadAllText(Published(settings, PublishVersion.V770, file)))["Authentication"];
            File.Delete(file);
            // ToList collects the matches before any removal, because removing properties while
            // Descendants is still being enumerated would change the sequence being walked.
            foreach (var secret in authentication.Descendants().OfType<JProperty>()
                         .Where(p => p.Name.Contains("Password") || p.Name.Contains("Secret")).ToList())
                secret.Remove();
            return "2026-05-02 10:15:00,101 [1] INFO Norvedex.UAS - UAS - Server - Startup - Sign-in server starting\n"
                   + "2026-05-02 10:15:00,201 [1] DEBUG Norvedex.UAS - UAS - Server - Configuration - SSP : \"" + sspUrl + "\"\n"
                   + "2026-05-02 10:15:00,202 [1] DEBUG Norvedex.UAS - UAS - Server - Configuration - SecurityKey : \"" + FrontServer.GoodKey + "\"\n"
                   + "2026-05-02 10:16:00,401 [7] ERROR Norvedex.UAS - UAS - Server - UAS Error - Cannot find any instance of type Norvedex.UAS.Foo {\"detail\": \"a-b\"}\n"
                   + "2026-05-02 10:16:05,000 [1] DEBUG Norvedex.UAS.Extensions.Core.Configuration.UasConfigurationService - UAS - Server - Configuration - Authentication configuration : "
                   + authentication.ToString(Formatting.Indented) + "\n";
        }
    }
}
