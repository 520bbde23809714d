/*
 * Plugin contract that supplies the IdentityServer3 service factory and the provider setup hook
 * that UasConfigurationService places into the options.
 */
using IdentityServer3.Core.Configuration;
using Norvedex.WebServiceFactory.Interfaces;
using Owin;

namespace Norvedex.UAS.Extensions.Core
{
    public interface IIdentityServerFactoryFabric : IPlugin
    {
        IdentityServerServiceFactory GetIdentityServerServiceFactory();
        void ConfigureIdentityProviders(IAppBuilder appBuilder, string signInAsType);
        void Initialize();
    }
}
