/*
 * Stores refresh tokens through BaseTokenStore, tagging each one as a refresh token.
 */
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>Refresh tokens, kept for the refresh token's lifetime.</summary>
    public class RefreshTokenStore : BaseTokenStore<RefreshToken>, IRefreshTokenStore
    {
        public RefreshTokenStore(IOperationalDataComponent operationalDataComponent, IClientStore clientStore, IScopeStore scopeStore)
            : base(operationalDataComponent, TokenType.RefreshToken, clientStore, scopeStore)
        {
        }

        public override Task StoreAsync(string key, RefreshToken value)
        {
            // The stored expiry is LifeTime seconds after storing; 2592000 gives thirty days.
            return Store(key, value, value.LifeTime);
        }
    }
}
