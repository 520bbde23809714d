using System.Configuration;
using System.Reflection;

namespace Norvedex.Tests
{
    /// <summary>
    /// The tests run un-hosted. Mono's System.Web, once touched (HostingEnvironment, WebConfigurationManager),
    /// makes ConfigurationManager read the web configuration of a hosted application, so an un-hosted process
    /// loses its own .config; Keep, called before System.Web is touched, keeps it.
    /// </summary>
    public static class OwnConfiguration
    {
        public static void Keep()
        {
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var own = configSystem?.GetValue(null);
            var hosted = System.Web.Hosting.HostingEnvironment.IsHosted; // loads System.Web's configuration system
            if (own != null && !hosted) configSystem.SetValue(null, own);
        }
    }
}
