/*
 * Supplies the base identity server factory with Redis-backed data components. Initialize reads
 * the Redis connection parameters from the UAS configuration into a field and then runs the base
 * initialization. Every overridden factory method passes that same string to a newly created store
 * object.
 */
namespace Norvedex.UAS.DataComponent.Redis
{
    using Bridge.Authentication;
    using Configuration;
    using Interfaces;
    using WebServiceFactory.Extensions.Core;
    using WebServiceFactory.Interfaces;

    /// <inheritdoc />
    /// /// <summary>
    /// Defines the <see cref="IdentityServerFactoryFabric" />.
    /// </summary>
    public class IdentityServerFactoryFabric : BaseIdentityServerFactoryFabric
    {

        #region D&B
        /// <summary>
        /// Holds the connection parameters shared by every store created below. It is set only in
        /// Initialize, so it is still null if a factory method runs first.
        /// </summary>
        private string _connectionString;
        #endregion

        #region Methods

        /// <inheritdoc />
        public override void Initialize()
        {
            IServiceProvider serviceProvider = PluginContainer.GetService<IServiceProvider>();

            // The configured data component parameters become the Redis connection string for all
            // stores.
            _connectionString = serviceProvider.GetConfiguration<UasConfiguration>().AuthenticationElement
                .DataComponentParameters;

            // This runs after the field is assigned, so the base initialization already has the
            // connection string in place.
            base.Initialize();
        }
        #endregion

        #region IIdentityServerFactory members

        /// <inheritdoc />
        protected override IClientDataComponent GetClientDataComponent()
        {
            // Each call builds a new store instance; nothing is cached here.
            return new Store.RedisClientDataComponent(_connectionString);
        }

        /// <inheritdoc />
        protected override ICorsPolicyDataComponent GetCorsPolicyDataComponent()
        {
            return new Store.RedisClientCorsPolicyDataComponent(_connectionString);
        }

        /// <inheritdoc />
        protected override IIdentityProviderDataComponent GetIdentityProviderDataComponent()
        {
            return new Store.RedisIdentityProviderDataComponent(_connectionString);
        }

        /// <inheritdoc />
        protected override IOperationalDataComponent GetOperationalDataComponent()
        {
            return new Store.RedisOperationalDataComponent(_connectionString);
        }

        /// <inheritdoc />
        protected override IScopeDataComponent GetScopeDataComponent()
        {
            return new Store.RedisScopeDataComponent(_connectionString);
        }

       

        /// <inheritdoc />
        protected override IUserDataComponent GetUserDataComponent(IAuthenticationBridge authenticationBridge)
        {
            // The user store is the only one that also receives the authentication bridge, which
            // it keeps for credential checks.
            return new Store.RedisUserDataComponent(authenticationBridge, _connectionString);
        }

        #endregion
    }
}
