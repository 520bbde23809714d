/*
 * Supplies NCache-backed data components to the base identity server factory. Initialize reads one
 * parameter string from the UAS configuration's authentication element and stores it, then runs
 * the base initialization. Each Get*DataComponent override builds a new store from that stored
 * string, so Initialize must run before any of them is requested.
 */
using Norvedex.UAS.DataComponent.Configuration;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.NCache.Store;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.Bridge.Authentication;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;
using System;

namespace Norvedex.UAS.DataComponent.NCache
{
    public class IdentityServerFactoryFabric : BaseIdentityServerFactoryFabric
    {
        /// <summary>
        /// Cache initialization string that every component created here receives; it stays null
        /// until Initialize runs.
        /// </summary>
        private string _parameter;

        public override void Initialize()
        {
            var serviceProvider = PluginContainer.GetService<IServiceProvider>();
            _parameter = serviceProvider.GetConfiguration<UasConfiguration>().AuthenticationElement.DataComponentParameters;
            // The field is assigned first, so it is already set if the base initialization asks
            // for components.
            base.Initialize();
        }

        protected override IClientDataComponent GetClientDataComponent()
        {
            return new NCacheClientDataComponent(_parameter);
        }

        protected override ICorsPolicyDataComponent GetCorsPolicyDataComponent()
        {
            return new NCacheClientCorsPolicyDataComponent(_parameter);
        }

        protected override IIdentityProviderDataComponent GetIdentityProviderDataComponent()
        {
            return new NCacheIdentityProviderDataComponent(_parameter);
        }

        protected override IOperationalDataComponent GetOperationalDataComponent()
        {
           return new NCacheOperationalDataComponent(_parameter);
        }

        protected override IScopeDataComponent GetScopeDataComponent()
        {
            return new NCacheScopeDataComponent(_parameter);
        }

        /// <summary>
        /// This is the only component that also receives the authentication bridge, which it uses
        /// for credential checks.
        /// </summary>
        protected override IUserDataComponent GetUserDataComponent(IAuthenticationBridge authenticationBridge)
        {
            return new NCacheUserDataComponent(authenticationBridge, _parameter);
        }
    }
}
