using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace Norvedex.Tests
{
    /// <summary>Starts the core stand-in on the port of the NorvedexSiteProvider setting, over the test's core.json.</summary>
    public class CoreServerFixture : IDisposable
    {
        private readonly HostedProgram _core;

        public CoreServerFixture()
        {
            OwnConfiguration.Keep();
            var site = new Uri(ConfigurationManager.AppSettings["NorvedexSiteProvider"]);
            _core = HostedProgram.Core(site.Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "core.json"));
        }

        public void Dispose() => _core.Dispose();
    }

    [CollectionDefinition("core")]
    public class CoreCollection : ICollectionFixture<CoreServerFixture>
    {
    }
}
