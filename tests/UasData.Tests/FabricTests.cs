/*
 * Checks the in-memory data component fabric named by the published DataComponentType, and the
 * stores built over in-memory data components. The first test starts the configuration, resolves
 * the fabric from PluginContainer and initializes it. It then reads clients, scopes, CORS and
 * providers through new component instances, which find the data because Initialize filled state
 * those instances share. The second test builds its own client and grant data, with a GUID suffix
 * on every id so that runs sharing that state do not collide.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Microsoft.Owin.Builder;
using Norvedex.UAS.DataComponent;
using Norvedex.UAS.DataComponent.InMemory.Store;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Stores;
using Norvedex.UAS.Extensions.Core;
using Norvedex.WebServiceFactory.Extensions.Core;
using Xunit;

namespace UasData.Tests
{
    /// <summary>The data component fabric the configuration names, and the framework's stores over its data components.</summary>
    public class FabricTests
    {
        [Fact]
        public async Task InMemoryFabric_FillsTheStoresFromTheConfiguration_AndRegistersThem()
        {
            var config = Uas.Published(("http://127.0.0.1:8800", "dtpx"));
            Uas.Start(config);
            var fabric = PluginContainer.Get<IIdentityServerFactoryFabric>((string)config["Authentication"]["DataComponentType"]);
            // Initialize comes before the stores are queried: the new component instances below
            // find 'dtpx' only because this call loaded the started configuration.
            fabric.Initialize();

            var factory = fabric.GetIdentityServerServiceFactory();
            fabric.ConfigureIdentityProviders(new AppBuilder(), "idsrv");

            var client = await new ClientStore(new InMemoryClientDataComponent()).FindClientByIdAsync("dtpx");
            Assert.Equal("DTPX", client.ClientId);
            Assert.Contains("jalririo", client.AllowedScopes);
            Assert.Equal("K7rIL0yjg+FK4fKpouKWlk8m3f9xPm91vo/av/Xudys=", client.ClientSecrets.Single().Value);
            Assert.Equal(new[] { "openid", "read" }, (await new ScopeStore(new InMemoryScopeDataComponent()).FindScopesAsync(new[] { "openid", "read" })).Select(s => s.Name));
            Assert.True(await new CorsPolicyService(new InMemoryCorsPolicyDataComponent()).IsOriginAllowedAsync("http://127.0.0.1:8800"));
            Assert.Contains(new InMemoryIdentityProviderDataComponent().GetAll(), p => p.Name == "Saml2");

            Assert.Equal(typeof(ClientStore), factory.ClientStore.Type);
            Assert.Equal(typeof(ScopeStore), factory.ScopeStore.Type);
            Assert.Equal(typeof(CorsPolicyService), factory.CorsPolicyService.Type);
            Assert.Equal(typeof(UserServiceStore), factory.UserService.Type);
            Assert.Equal(typeof(TokenHandleStore), factory.TokenHandleStore.Type);
            Assert.Equal(typeof(CustomViewService), factory.ViewService.Type);
            // Six data component interfaces must be registered; both sides are sorted by name, so
            // registration order does not matter.
            Assert.Equal(new[] { typeof(IOperationalDataComponent), typeof(IClientDataComponent), typeof(ICorsPolicyDataComponent), typeof(IScopeDataComponent),
                typeof(IUserDataComponent), typeof(IIdentityProviderDataComponent) }.OrderBy(t => t.Name), factory.Registrations.Select(r => r.DependencyType).OrderBy(t => t.Name));
        }

        [Fact]
        public async Task GrantStores_KeepTheFrameworksGrants_UntilTheyExpire()
        {
            var clients = new InMemoryClientDataComponent();
            var scopes = new InMemoryScopeDataComponent();
            var operational = new InMemoryOperationalDataComponent();
            var id = Guid.NewGuid().ToString("N");
            clients.InsertOrUpdate(new Norvedex.UAS.DataComponent.Entities.Client { ClientId = "App" + id, Enabled = true, AccessTokenLifetime = 60 });
            var clientStore = new ClientStore(clients);
            var tokens = new TokenHandleStore(operational, clientStore, new ScopeStore(scopes));
            // Builds a token whose client is looked up from the store and whose lifetime is in
            // seconds; a lifetime of -1 makes the token already expired when it is stored.
            Token Token(int lifetime) => new Token
            {
                Client = clientStore.FindClientByIdAsync("App" + id).Result, Lifetime = lifetime,
                Claims = { new Claim("sub", "mary" + id), new Claim("scope", "read") }
            };

            await tokens.StoreAsync("live" + id, Token(60));
            await tokens.StoreAsync("expired" + id, Token(-1));

            // Stored as JSON, the client by its id: read back from the client store.
            var live = await tokens.GetAsync("live" + id);
            Assert.Equal(60, live.Client.AccessTokenLifetime);
            Assert.Equal("mary" + id, live.SubjectId);
            Assert.Equal(new[] { "read" }, live.Scopes);
            // The expired handle reads back as null, yet GetAllAsync still counts both handles for
            // the subject.
            Assert.Null(await tokens.GetAsync("expired" + id));
            Assert.Equal(2, (await tokens.GetAllAsync("mary" + id)).Count());

            // Revoking with 'app' in lowercase still removes the handle stored for 'App', so the
            // client id match here ignores case.
            await tokens.RevokeAsync("mary" + id, "app" + id);
            Assert.Null(await tokens.GetAsync("live" + id));

            // Consents: scopes kept comma-separated; none left removes the consent.
            var consents = new ConsentStore(operational);
            await consents.UpdateAsync(new Consent { Subject = "mary" + id, ClientId = "App" + id, Scopes = new[] { "openid", "read" } });
            // The operational component keeps the consent's scopes as one comma-joined string,
            // which LoadAllAsync splits back into an array.
            Assert.Equal("openid,read", (await operational.FindConsent("mary" + id, "App" + id)).Scopes);
            Assert.Equal(new[] { "openid", "read" }, (await consents.LoadAllAsync("mary" + id)).Single().Scopes);
            await consents.UpdateAsync(new Consent { Subject = "mary" + id, ClientId = "App" + id, Scopes = new string[0] });
            Assert.Null(await consents.LoadAsync("mary" + id, "App" + id));
        }
    }
}
