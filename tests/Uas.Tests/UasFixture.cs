using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Uas.Tests
{
    /// <summary>
    /// The core stand-in (its shipped data) on a free port, and the sign-in server (out/uas) on the web host with its
    /// site provider settings pointed at it, its config.json changed by the fixture before the first request starts it.
    /// </summary>
    public abstract class UasFixture : IDisposable
    {
        public const string Production = "Kq8v1Hn2Pz0E";
        public static readonly string Redis = Environment.GetEnvironmentVariable("RedisConnection") ?? "127.0.0.1:6379";

        public readonly string CoreUrl;
        public readonly HostedProgram Uas;
        private readonly HostedProgram _core;

        protected UasFixture()
        {
            _core = HostedProgram.Core();
            CoreUrl = _core.Url;

            Uas = HostedProgram.Web("uas", new Dictionary<string, string>
            {
                ["NorvedexSiteProvider"] = CoreUrl + "/NorvedexSSP",
                ["NorvedexWebAccessProvider"] = CoreUrl + "/mwas",
            });
            string file = Path.Combine(Uas.Folder, "bin", "config.json");
            var config = JObject.Parse(File.ReadAllText(file));
            Configure((JObject)config["Authentication"]);
            File.WriteAllText(file, config.ToString());
        }

        protected abstract void Configure(JObject authentication);

        public string Log => File.ReadAllText(Path.Combine(Uas.Folder, "logs", "uas.log"));

        public void Dispose()
        {
            Uas.Dispose();
            _core.Dispose();
        }
    }

    /// <summary>The shipped configuration (in-memory data components), with a disabled client and one enabled identity provider besides.</summary>
    public sealed class InMemoryUas : UasFixture
    {
        protected override void Configure(JObject authentication)
        {
            authentication["Client"]["Retired"] = new JObject
            {
                ["ClientId"] = "retired", ["ClientSecret"] = "secret", ["Enabled"] = false, ["Flow"] = 4, ["Scopes"] = "openid;jalririo"
            };
            authentication["Provider"]["Microsoft"] = new JObject { ["Enabled"] = 1, ["Caption"] = "Microsoft account", ["ClientId"] = "ms-id", ["ClientSecret"] = "ms-secret", ["CallbackPath"] = "signin-microsoft" };
        }
    }

    /// <summary>The shipped configuration with the Redis data components.</summary>
    public sealed class RedisUas : UasFixture
    {
        protected override void Configure(JObject authentication)
        {
            authentication["DataComponentType"] = "Norvedex.UAS.DataComponent.Redis.IdentityServerFactoryFabric";
            authentication["DataComponentParameters"] = Redis;
        }
    }
}
