/*
 * Plugin contract for an identity provider that configures itself on an OWIN pipeline.
 */
using Norvedex.WebServiceFactory.Interfaces;
using Owin;

namespace Norvedex.UAS.Extensions.Core
{
    public interface IIdentityProvider : IPlugin
    {
        string Namespace { get; set; }

        void Configure(IAppBuilder appBuilder, string signInAsType);
    }
}
