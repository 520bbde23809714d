/*
 * Builds the in-memory set of data components by overriding the base factory's six getters, each
 * of which returns a new store from the Store namespace. Only the user store takes an argument,
 * the authentication bridge passed in by the caller. Every store keeps its entries in static
 * caches, so separate instances of one store type see the same data within a process.
 */
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.Factory.Abstracts;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.InMemory.Store;

namespace Norvedex.UAS.DataComponent.InMemory
{
    public class IdentityServerFactoryFabric : BaseIdentityServerFactoryFabric
    {
        protected override IClientDataComponent GetClientDataComponent()
        {
            return new InMemoryClientDataComponent();
        }

        protected override ICorsPolicyDataComponent GetCorsPolicyDataComponent()
        {
            return new InMemoryCorsPolicyDataComponent();
        }

        protected override IIdentityProviderDataComponent GetIdentityProviderDataComponent()
        {
            return new InMemoryIdentityProviderDataComponent();
        }

        protected override IOperationalDataComponent GetOperationalDataComponent()
        {
            return new InMemoryOperationalDataComponent();
        }

        protected override IScopeDataComponent GetScopeDataComponent()
        {
            return new InMemoryScopeDataComponent();
        }

        protected override IUserDataComponent GetUserDataComponent(IAuthenticationBridge authenticationBridge)
        {
            return new InMemoryUserDataComponent(authenticationBridge);
        }
    }
}
