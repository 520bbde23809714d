/*
 * Stores authorization codes through the shared grant logic of BaseTokenStore, tagging each one as
 * an authorization code.
 */
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>Authorization codes, kept for the client's code lifetime.</summary>
    public class AuthorizationCodeStore : BaseTokenStore<AuthorizationCode>, IAuthorizationCodeStore
    {
        public AuthorizationCodeStore(IOperationalDataComponent operationalDataComponent, IClientStore clientStore, IScopeStore scopeStore)
            : base(operationalDataComponent, TokenType.AuthorizationCode, clientStore, scopeStore)
        {
        }

        public override Task StoreAsync(string key, AuthorizationCode value)
        {
            // The lifetime is the code's client's AuthorizationCodeLifetime in seconds; 300 gives
            // an expiry five minutes after storing.
            return Store(key, value, value.Client.AuthorizationCodeLifetime);
        }
    }
}
