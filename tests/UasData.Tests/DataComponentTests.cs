/*
 * Runs one scenario against the in-memory, Redis and NCache stores through the same six data
 * component interfaces, so every store is held to the same insert-then-find contract. Each run
 * adds a fresh GUID in "N" form (32 lower-case hex digits, no dashes) to every name, so runs don't
 * collide in shared stores. Only the Redis tests delete what they wrote, in finally blocks,
 * because that data outlives the process. A separate test checks which keys each store matches
 * regardless of case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.InMemory.Store;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.NCache.Store;
using Norvedex.UAS.DataComponent.Redis.Store;
using StackExchange.Redis;
using Xunit;
using Entities = Norvedex.UAS.DataComponent.Entities;

namespace UasData.Tests
{
    /// <summary>The data components of each store: what they keep they give back, by key.</summary>
    public class DataComponentTests
    {
        /// <summary>
        /// The cache name given to every NCache component here, so all of them read and write the
        /// same cache.
        /// </summary>
        private static readonly string NCacheId = "uas-tests";

        /// <summary>
        /// The user component's first constructor argument is null in every store's run.
        /// </summary>
        [Fact]
        public Task InMemory_StoresAndFindsEverything() => StoresAndFindsEverything(Guid.NewGuid().ToString("N"),
            new InMemoryClientDataComponent(), new InMemoryScopeDataComponent(), new InMemoryCorsPolicyDataComponent(),
            new InMemoryIdentityProviderDataComponent(), new InMemoryUserDataComponent(null), new InMemoryOperationalDataComponent());

        [Fact]
        public async Task Redis_StoresAndFindsEverything()
        {
            // Kept in a local so the finally block can rebuild the exact keys the scenario wrote.
            var id = Guid.NewGuid().ToString("N");
            try
            {
                await StoresAndFindsEverything(id,
                    new RedisClientDataComponent(Uas.Redis), new RedisScopeDataComponent(Uas.Redis), new RedisClientCorsPolicyDataComponent(Uas.Redis),
                    new RedisIdentityProviderDataComponent(Uas.Redis), new RedisUserDataComponent(null, Uas.Redis), new RedisOperationalDataComponent(Uas.Redis));
                // A freshly built component still finds the scope, so the data lives in Redis and
                // not in the component instance.
                Assert.Equal("A scope", new RedisScopeDataComponent(Uas.Redis).Get("scope" + id).DisplayName);
            }
            finally
            {
                // Clients, scopes, CORS origins and identity providers are fields of one hash per
                // kind, so each entry is removed with HashDelete on its field. The user has its
                // own key. Tokens and consents need no cleanup because the scenario removes all of
                // them itself.
                using (var redis = ConnectionMultiplexer.Connect(Uas.Redis))
                {
                    var db = redis.GetDatabase();
                    db.HashDelete("uas:clients", "App" + id);
                    db.HashDelete("uas:scopes", "scope" + id);
                    db.HashDelete("uas:cors", "http://origin" + id);
                    db.HashDelete("uas:identityproviders", "Idp" + id);
                    // The whole key is lower-case: the scenario's username starts with "user" and
                    // the GUID's hex digits are lower-case.
                    db.KeyDelete("uas:user:user" + id);
                }
            }
        }

        [Fact]
        public Task NCache_StoresAndFindsEverything() => StoresAndFindsEverything(Guid.NewGuid().ToString("N"),
            new NCacheClientDataComponent(NCacheId), new NCacheScopeDataComponent(NCacheId), new NCacheClientCorsPolicyDataComponent(NCacheId),
            new NCacheIdentityProviderDataComponent(NCacheId), new NCacheUserDataComponent(null, NCacheId), new NCacheOperationalDataComponent(NCacheId));

        [Fact]
        public void Keys_FollowEachStoresCaseRule()
        {
            var id = Guid.NewGuid().ToString("N");
            // The client and scope names mix case on purpose, so the upper-case lookups below can
            // test whether a store ignores case.
            var client = new Entities.Client { ClientId = "App" + id, Enabled = true };
            var scope = new[] { new Entities.Scope { Name = "Scope" + id } };

            // In memory: clients ignore case, scopes do not.
            new InMemoryClientDataComponent().InsertOrUpdate(client);
            new InMemoryScopeDataComponent().InsertOrUpdate(scope);
            // A new component instance finds the client that another instance inserted, so
            // in-memory data is shared between instances. The upper-case id still matches.
            Assert.Equal(client.ClientId, new InMemoryClientDataComponent().FindClient("APP" + id).Result.ClientId);
            // An upper-cased scope name finds nothing, because in-memory scope names match only
            // with their exact case.
            Assert.Empty(new InMemoryScopeDataComponent().FindScopesAsync(new[] { "SCOPE" + id }).Result);

            // NCache: every key ignores case.
            new NCacheClientDataComponent(NCacheId).InsertOrUpdate(client);
            new NCacheScopeDataComponent(NCacheId).InsertOrUpdate(scope);
            Assert.Equal(client.ClientId, new NCacheClientDataComponent(NCacheId).FindClient("APP" + id).Result.ClientId);
            Assert.Equal(scope[0].Name, new NCacheScopeDataComponent(NCacheId).FindScopesAsync(new[] { "SCOPE" + id }).Result.Single().Name);
            // Get ignores case in the same way as FindScopesAsync.
            Assert.Equal(scope[0].Name, new NCacheScopeDataComponent(NCacheId).Get("SCOPE" + id).Name);

            // Redis: clients are hash fields and keep their case; users are keyed lower-cased.
            var redisClients = new RedisClientDataComponent(Uas.Redis);
            var redisUsers = new RedisUserDataComponent(null, Uas.Redis);
            try
            {
                redisClients.InsertOrUpdate(client);
                redisUsers.Insert(new Entities.User { Username = "User" + id, Subject = "User" + id });
                Assert.NotNull(redisClients.FindClient("App" + id).Result);
                // Hash fields match only exactly, so the upper-cased client id misses.
                Assert.Null(redisClients.FindClient("APP" + id).Result);
                Assert.Equal("User" + id, redisUsers.Get("USER" + id).Username);
            }
            finally
            {
                // The client goes through the component's own Remove. The user key is deleted
                // directly, under the lower-cased name the store uses.
                redisClients.Remove("App" + id);
                using (var redis = ConnectionMultiplexer.Connect(Uas.Redis))
                    redis.GetDatabase().KeyDelete("uas:user:user" + id);
            }
        }

        /// <summary>One pass over the six data components of a store, with names made unique by the id.</summary>
        private static async Task StoresAndFindsEverything(string id, IClientDataComponent clients, IScopeDataComponent scopes,
            ICorsPolicyDataComponent cors, IIdentityProviderDataComponent providers, IUserDataComponent users, IOperationalDataComponent operational)
        {
            // Clients
            clients.InsertOrUpdate(new Entities.Client
            {
                ClientId = "App" + id, Enabled = true, AccessTokenLifetime = 60,
                AllowedScopes = new List<Entities.ClientScope> { new Entities.ClientScope { Id = 1, Scope = "read" } },
                ClientSecrets = new List<Entities.ClientSecret> { new Entities.ClientSecret { Id = 1, Value = "hash" } }
            });
            // The child lists are checked as well as the scalar field, so a store that loses
            // nested collections on the way in or out fails here.
            var client = await clients.FindClient("App" + id);
            Assert.Equal(60, client.AccessTokenLifetime);
            Assert.Equal("read", client.AllowedScopes.Single().Scope);
            Assert.Equal("hash", client.ClientSecrets.Single().Value);

            // Scopes
            scopes.InsertOrUpdate(new[] { new Entities.Scope { Name = "scope" + id, DisplayName = "A scope" } });
            Assert.Equal("A scope", (await scopes.FindScopesAsync(new[] { "scope" + id })).Single().DisplayName);
            // Contains rather than Equal, because a shared store may hold scopes from other runs.
            Assert.Contains(await scopes.GetScopesAsync(true), s => s.Name == "scope" + id);

            // CORS origins
            cors.InsertOrUpdate(new[] { new Entities.ClientCorsOrigin { Id = 1, ClientId = "App" + id, Origin = "http://origin" + id } });
            Assert.Equal("App" + id, cors.Get("http://origin" + id).ClientId);
            // An unknown origin gives null rather than an exception.
            Assert.Null(cors.Get("http://other" + id));

            // Identity providers
            providers.InsertOrUpdate(new[] { new Entities.IdentityProvider { Name = "Idp" + id, Parameters = new Dictionary<string, object> { ["Enabled"] = "1" } } });
            // The value is compared through ToString, so the check doesn't depend on the runtime
            // type the stored object comes back as.
            Assert.Equal("1", providers.Get("Idp" + id).Parameters["Enabled"].ToString());
            Assert.Contains(providers.GetAll(), p => p.Name == "Idp" + id);

            // Users
            users.Insert(new Entities.User { Username = "user" + id, Subject = "user" + id, Enabled = true, Claims = new List<Claim> { new Claim("JALRIRIO_AUTH_LOGIN", "mary") } });
            var user = users.Get("user" + id);
            Assert.True(user.Enabled);
            Assert.Equal("mary", user.Claims.Single(c => c.Type == "JALRIRIO_AUTH_LOGIN").Value);

            // Tokens: add, get, update, by subject, remove, clear the older ones
            var subject = "subject" + id;
            // Every token shares the client, the subject and an expiry five minutes ahead, so
            // lookups by subject find exactly these tokens and none of them is already expired.
            Entities.Token Token(string key, string json) => new Entities.Token
            {
                Key = key, ClientId = "App" + id, SubjectId = subject, Expiry = DateTimeOffset.UtcNow.AddMinutes(5), JsonCode = json, TokenType = Entities.TokenType.TokenHandle
            };
            await operational.AddToken(Token("first" + id, "{}"));
            await operational.AddToken(Token("second" + id, "{}"));
            // UpdateToken replaces the token with the same key. The count of 2 below shows that it
            // added none.
            await operational.UpdateToken(Token("first" + id, "{\"updated\":true}"));
            Assert.Equal("{\"updated\":true}", (await operational.GetTokenAsync("first" + id, Entities.TokenType.TokenHandle)).JsonCode);
            Assert.Equal(2, (await operational.GetAllTokenBySubject(subject)).Count());
            await operational.RemoveTokenAsync("first" + id);
            Assert.Null(await operational.GetTokenAsync("first" + id, Entities.TokenType.TokenHandle));
            // The token left expires in five minutes, so clearing everything older than now must
            // keep it.
            await operational.ClearTokensOlder(DateTimeOffset.UtcNow);
            var left = (await operational.GetAllTokenBySubject(subject)).ToList();
            // The key is compared ignoring case, so a store may return it in another case.
            Assert.Equal("second" + id, left.Single().Key, StringComparer.OrdinalIgnoreCase);
            // The tokens are removed as they were read back, which empties the subject for the
            // check that follows.
            await operational.RemoveTokenRange(left);
            Assert.Empty(await operational.GetAllTokenBySubject(subject));

            // Consents: add, find, update, all of a subject, remove
            await operational.AddConsents(new Entities.Consent { Subject = subject, ClientId = "app", Scopes = "openid,profile" });
            await operational.AddConsents(new Entities.Consent { Subject = subject, ClientId = "other", Scopes = "read" });
            // Consents are identified by subject and client id, so this replaces the scopes of the
            // "app" consent instead of adding a third consent.
            await operational.UpdateConsent(new Entities.Consent { Subject = subject, ClientId = "app", Scopes = "openid" });
            Assert.Equal("openid", (await operational.FindConsent(subject, "app")).Scopes);
            // Sorted before comparing because the stores return consents in no set order.
            Assert.Equal(new[] { "app", "other" }, (await operational.FindAllConsentBySubject(subject)).Select(c => c.ClientId).OrderBy(c => c));
            await operational.RemoveConsents(new Entities.Consent { Subject = subject, ClientId = "app" });
            Assert.Null(await operational.FindConsent(subject, "app"));
            // Removing the last consent leaves nothing of this run in the operational store.
            await operational.RemoveConsents(new Entities.Consent { Subject = subject, ClientId = "other" });
        }
    }
}
