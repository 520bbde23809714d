/*
 * Publishes config.json sections through the Uas helper, starts the configuration service on them,
 * and checks what the UasConfigurationService singleton returns for clients, scopes, CORS origins
 * and identity providers. Uas.Start is called again before each read of Instance, so the singleton
 * reflects the last configuration started. Later steps within a test edit the same JObject and
 * restart.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Norvedex.UAS.Extensions.Core.Configuration;
using Xunit;

namespace UasData.Tests
{
    /// <summary>The sign-in section of config.json, as the configuration site publishes it, read by the configuration service.</summary>
    public class ConfigurationTests
    {
        private const string SecretHash = "K7rIL0yjg+FK4fKpouKWlk8m3f9xPm91vo/av/Xudys="; // Base64 SHA-256 of "secret"

        [Fact]
        public void ConfigurationService_GivesThePublishedClientsScopesCorsAndProviders()
        {
            // Two CORS items are published; the second item's client 'api' is read back by GetCors
            // as 'hopexapi'.
            Uas.Start(Uas.Published(("http://127.0.0.1:8800", "dtpx"), ("http://127.0.0.1:8801", "api")));
            var service = UasConfigurationService.Instance;

            var clients = service.GetClients();
            // Clients come back in a fixed order with ids numbered from 1 by position, so
            // clients[1] is DTPX.
            Assert.Equal(new[] { "jalririo", "DTPX", "JalririoMobile", "JalririoAPI", "JalririoWindows" }, clients.Select(c => c.ClientId));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, clients.Select(c => c.Id));
            var dtpx = clients[1];
            Assert.True(dtpx.Enabled); // not written: the framework's default
            Assert.Equal(IdentityServer3.Core.Models.Flows.Implicit, dtpx.Flow);
            Assert.Equal(new[] { "openid", "profile", "roles", "email", "address", "jalririo" }, dtpx.AllowedScopes.Select(s => s.Scope));
            Assert.Equal(new[] { "http://127.0.0.1:8800/jalririo/uaslogin.ashx", "http://127.0.0.1:8800/jalririo2/uaslogin.ashx" }, dtpx.RedirectUris.Select(u => u.Uri));
            Assert.Equal(SecretHash, dtpx.ClientSecrets.Single().Value);

            var scopes = service.GetScopes().Select(s => s.Name).ToList();
            // Scope names are checked in two runs, the first eight and then the rest, in which
            // offline_access, openid and profile appear a second time.
            Assert.Equal(new[] { "openid", "profile", "email", "phone", "address", "roles", "jalririo", "offline_access" }, scopes.Take(8));
            Assert.Equal(new[] { "write", "read", "offline_access", "openid", "profile" }, scopes.Skip(8));

            var cors = service.GetCors();
            Assert.Equal(new[] { "1 dtpx http://127.0.0.1:8800", "2 hopexapi http://127.0.0.1:8801" }, cors.Select(c => $"{c.Id} {c.ClientId} {c.Origin}"));

            var providers = service.GetIdentityProviders();
            Assert.Equal(new[] { "Saml2", "Cas", "Jalririo", "WsFederation", "Microsoft", "Salesforce", "Google", "Windows" }, providers.Select(p => p.Name));
            Assert.Equal("ms-id", providers.Single(p => p.Name == "Microsoft").Parameters["ClientId"]);
            Assert.Equal("UAS signing", service.GetConfiguration().SigningCertificate.Name);
        }

        [Fact]
        public void SemicolonLists_BecomeNumberedItems_AndSecretsAreHashed()
        {
            var config = Uas.Published();
            var jalririo = config["Authentication"]["Client"]["Jalririo"];
            // 'read;write;' gives three numbered scopes, 'secret;other' gives two secrets hashed
            // in order, and an empty string gives no CORS origins at all.
            jalririo["Scopes"] = "read;write;";
            jalririo["ClientSecret"] = "secret;other";
            jalririo["AllowedCorsOrigins"] = "";
            Uas.Start(config);

            var client = UasConfigurationService.Instance.GetClients().First();

            // A trailing ';' leaves an empty last item.
            Assert.Equal(new[] { "1 read", "2 write", "3 " }, client.AllowedScopes.Select(s => $"{s.Id} {s.Scope}"));
            Assert.Equal(new[] { SecretHash, "2SbUGREtf8x14HnBNatzSb577mpwmb3NlS3eX3aoj/s=" }, client.ClientSecrets.Select(s => s.Value));
            Assert.Empty(client.AllowedCorsOrigins);
            Assert.Empty(client.Claims);
        }

        [Fact]
        public void Cors_PairsEachUrlWithTheClientOfTheSameKey()
        {
            // No CORS items: the publisher writes "Cors": null, and there are none.
            var none = Uas.Published();
            Assert.Equal(JTokenType.Null, none["Authentication"]["Cors"].Type);
            Uas.Start(none);
            Assert.Empty(UasConfigurationService.Instance.GetCors());

            // Pairs with an empty url or client are left out, and the ids count the pairs kept.
            var config = Uas.Published();
            // Url and Client are paired by key: key 2 has an empty client and key 3 an empty url,
            // so both drop out. Key 4 becomes id 2 because ids follow the kept pairs, not the
            // keys.
            config["Authentication"]["Cors"] = JObject.Parse("{ Url: { '1': 'http://a', '2': 'http://b', '3': '', '4': 'http://d' }, Client: { '1': 'dtpx', '2': '', '3': 'dtpx', '4': 'windows' } }");
            Uas.Start(config);
            Assert.Equal(new[] { "1 dtpx http://a", "2 windows http://d" }, UasConfigurationService.Instance.GetCors().Select(c => $"{c.Id} {c.ClientId} {c.Origin}"));

            // A url without a client of its key is an error.
            config["Authentication"]["Cors"] = JObject.Parse("{ Url: { '1': 'http://a', '2': 'http://b' }, Client: { '1': 'dtpx' } }");
            Uas.Start(config);
            Assert.Throws<InvalidOperationException>(() => UasConfigurationService.Instance.GetCors());
        }
    }
}
