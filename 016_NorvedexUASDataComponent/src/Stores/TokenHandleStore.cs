/*
 * Stores reference access tokens through BaseTokenStore, tagging each one as a token handle.
 */
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>Reference access tokens, kept for the token's lifetime.</summary>
    public class TokenHandleStore : BaseTokenStore<Token>, ITokenHandleStore
    {
        /// <summary>
        /// Token here is the framework's access token; the stored entity's TokenType enum is
        /// reached through the Entities namespace.
        /// </summary>
        public TokenHandleStore(IOperationalDataComponent operationalDataComponent, IClientStore clientStore, IScopeStore scopeStore)
            : base(operationalDataComponent, Entities.TokenType.TokenHandle, clientStore, scopeStore)
        {
        }

        public override Task StoreAsync(string key, Token value)
        {
            // Lifetime is in seconds and sets the stored expiry.
            return Store(key, value, value.Lifetime);
        }
    }
}
