/*
 * Supplies SQL Server stores to the base identity server factory. Initialize reads a connection
 * string from the UAS configuration through the plugin container's service provider, then runs the
 * base initialization. Each Get...DataComponent override builds a new store around that same
 * string. The string stays null until Initialize has run, so no store built before then has a
 * connection string.
 */
using Norvedex.UAS.DataComponent.Configuration;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.SqlServer.Store;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.Bridge.Authentication;

namespace Norvedex.UAS.DataComponent.SqlServer
{
    public class IdentityServerFactoryFabric : BaseIdentityServerFactoryFabric
    {
        /// <summary>
        /// Filled by Initialize and shared by every store this class creates.
        /// </summary>
        private string _connectionString;

        public override void Initialize()
        {
            var serviceProvider = PluginContainer.GetService<IServiceProvider>();
            _connectionString = serviceProvider.GetConfiguration<UasConfiguration>().AuthenticationElement.DataComponentParameters;
            // The string is assigned first, so any store the base initialization builds from these
            // getters gets it.
            base.Initialize();
        }

        protected override IClientDataComponent GetClientDataComponent() => new SqlClientDataComponent(_connectionString);

        protected override ICorsPolicyDataComponent GetCorsPolicyDataComponent() => new SqlClientCorsPolicyDataComponent(_connectionString);

        protected override IIdentityProviderDataComponent GetIdentityProviderDataComponent() => new SqlIdentityProviderDataComponent(_connectionString);

        protected override IOperationalDataComponent GetOperationalDataComponent() => new SqlOperationalDataComponent(_connectionString);

        protected override IScopeDataComponent GetScopeDataComponent() => new SqlScopeDataComponent(_connectionString);

        /// <summary>
        /// Unlike the other stores, the user store also gets the authentication bridge the caller
        /// passes in.
        /// </summary>
        protected override IUserDataComponent GetUserDataComponent(IAuthenticationBridge authenticationBridge) => new SqlUserDataComponent(authenticationBridge, _connectionString);
    }
}
