using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IdentityProviders.Tests
{
    /// <summary>
    /// The core stand-in (its shipped data) on a free port; the Windows sign-in service (out/WindowsAuthenticationService)
    /// and the sign-in server (out/uas) on the web host, pointed at it. The sign-in server's copy gets the identity-provider
    /// plug-ins in its bin/ and, in its config.json, the settings of all seven, enabled, its Windows one on that service.
    /// </summary>
    public sealed class SignInFixture : IDisposable
    {
        public static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public readonly string CoreUrl;
        public readonly HostedProgram Windows, Uas;
        private readonly HostedProgram _core;
        private readonly string _uasCallback;

        public SignInFixture()
        {
            _core = HostedProgram.Core();
            CoreUrl = _core.Url;

            int uasPort = HostedProgram.FreePort();
            _uasCallback = "http://127.0.0.1:" + uasPort + "/uas/signin-windows";
            Windows = WindowsService();
            Uas = SignInServer(uas => new JObject
            {
                ["Jalririo"] = new JObject { ["Enabled"] = true },
                ["Salesforce"] = new JObject { ["Enabled"] = true, ["ClientId"] = "sf-id", ["ClientSecret"] = "sf-secret", ["Caption"] = "Salesforce login", ["CallbackPath"] = "signin-salesforce", ["Scope"] = "api;id" },
                ["WsFederation"] = new JObject { ["Enabled"] = true, ["Caption"] = "WS Federation", ["Wtrealm"] = "urn:uas", ["MetadataAddress"] = "https://adfs.example/FederationMetadata.xml", ["AuthenticationType"] = "WSFederation", ["CallbackPath"] = "signin-wsfederation" },
                ["Cas"] = new JObject { ["Enabled"] = true, ["Caption"] = "CAS login", ["ServerUrlBase"] = "https://cas.example/cas", ["CallbackPath"] = "signin-cas", ["AuthenticationType"] = "CAS" },
                ["OIDC"] = new JObject { ["Enabled"] = true, ["ClientId"] = "oidc-id", ["ClientSecret"] = "oidc-secret", ["Authority"] = "https://idp.example", ["RedirectUri"] = uas + "signin-oidc", ["Caption"] = "OpenID Connect", ["Scope"] = "profile" },
                ["Saml2"] = new JObject { ["Enabled"] = true, ["Caption"] = "ADFS", ["EntityId"] = "urn:adfs", ["MetadaLocation"] = "https://adfs.example/metadata.xml", ["WantAssertionSigned"] = true, ["ContactPerson"] = new JObject { ["Email"] = "it@example.com" } },
                ["Windows"] = new JObject { ["Enabled"] = true, ["Caption"] = "Windows account", ["ServerUrl"] = Windows.Url.TrimEnd('/') },
                ["Microsoft"] = new JObject { ["Enabled"] = true, ["ClientId"] = "ms-id", ["ClientSecret"] = "ms-secret", ["Caption"] = "Microsoft account", ["CallbackPath"] = "signin-microsoft" },
            }, uasPort);
        }

        private Dictionary<string, string> CoreSettings(IDictionary<string, string> settings = null)
        {
            var all = new Dictionary<string, string> { ["NorvedexSiteProvider"] = CoreUrl + "/NorvedexSSP", ["NorvedexWebAccessProvider"] = CoreUrl + "/mwas" };
            foreach (var setting in settings ?? new Dictionary<string, string>()) all[setting.Key] = setting.Value;
            return all;
        }

        /// <summary>
        /// The Windows sign-in service with these settings (it may send back to the sign-in server and to http://127.0.0.1/back);
        /// without a Windows user, its requests have none.
        /// </summary>
        public HostedProgram WindowsService(IDictionary<string, string> settings = null, bool windowsUser = true) =>
            HostedProgram.Web("WindowsAuthenticationService", CoreSettings(new Dictionary<string, string>(settings ?? new Dictionary<string, string>())
            { ["RedirectUris"] = _uasCallback + ";http://127.0.0.1/back" }), prepare: windowsUser ? (Action<string>)null : folder =>
            {
                string webConfig = Path.Combine(folder, "Web.config");
                var doc = XDocument.Load(webConfig);
                doc.Root.Element("system.web").Element("authentication").SetAttributeValue("mode", "None");
                doc.Save(webConfig);
            });

        /// <summary>The sign-in server (on this port, a free one if 0) with the plug-ins and these providers' settings (given its address).</summary>
        public HostedProgram SignInServer(Func<string, JObject> providers, int port = 0)
        {
            if (port == 0) port = HostedProgram.FreePort();
            string url = "http://127.0.0.1:" + port + "/uas/";
            return HostedProgram.Web("uas", CoreSettings(), port, folder =>
            {
                string file = Path.Combine(folder, "bin", "config.json");
                var config = JObject.Parse(File.ReadAllText(file));
                config["WebServices"]["Authentication"] = new JObject { ["AuthenticationServerUrl"] = url.TrimEnd('/') };
                config["Authentication"]["Provider"] = providers(url);
                File.WriteAllText(file, config.ToString());
            });
        }

        public static string Log(HostedProgram uas) => File.ReadAllText(Path.Combine(uas.Folder, "logs", "uas.log"));

        public void Dispose()
        {
            Uas.Dispose();
            Windows.Dispose();
            _core.Dispose();
        }
    }

    [CollectionDefinition("sign-in")]
    public class SignInCollection : ICollectionFixture<SignInFixture>
    {
    }
}
