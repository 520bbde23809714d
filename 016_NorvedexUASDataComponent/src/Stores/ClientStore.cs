/*
 * Answers the server's client lookups from the client data component. Each lookup goes to the data
 * component and converts the stored client entity into the framework's client model; nothing is
 * cached here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>
    /// The server's client store over the data component's clients: a stored client becomes the
    /// framework's client (lists of strings, secrets as they are kept: hashed).
    /// </summary>
    public class ClientStore : IClientStore
    {
        /// <summary>
        /// Source of the stored clients, set once by the constructor.
        /// </summary>
        private readonly IClientDataComponent _clientDataComponent;

        public ClientStore(IClientDataComponent clientDataComponent)
        {
            _clientDataComponent = clientDataComponent;
        }

        public async Task<Client> FindClientByIdAsync(string clientId)
        {
            var client = await _clientDataComponent.FindClient(clientId);
            // An unknown id gives null rather than an empty client, so the caller sees no client
            // at all.
            return client == null ? null : ToModel(client);
        }

        /// <summary>
        /// Copies settings one to one, with two differently named sources:
        /// AllowAccessToAllCustomGrantTypes comes from AllowAccessToAllGrantTypes and
        /// UpdateAccessTokenClaimsOnRefresh from UpdateAccessTokenOnRefresh. Child lists are
        /// flattened to their string values through Values, so a list that was never stored becomes
        /// an empty one.
        /// </summary>
        private static Client ToModel(Entities.Client client)
        {
            // Secrets are wrapped as stored, without hashing here, so a stored value must already
            // be in the form the secret check compares against. RedirectUris is a set union with
            // AllowedRedirectUris under case-sensitive ordinal string equality: [a, b] and [b, c]
            // give [a, b, c], while "A" and "a" both stay.
            return new Client
            {
                Enabled = client.Enabled,
                ClientId = client.ClientId,
                ClientName = client.ClientName,
                ClientUri = client.ClientUri,
                LogoUri = client.LogoUri,
                Flow = client.Flow,
                AllowClientCredentialsOnly = client.AllowClientCredentialsOnly,
                AllowAccessToAllCustomGrantTypes = client.AllowAccessToAllGrantTypes,
                AllowAccessToAllScopes = client.AllowAccessToAllScopes,
                AllowAccessTokensViaBrowser = client.AllowAccessTokensViaBrowser,
                AllowRememberConsent = client.AllowRememberConsent,
                AlwaysSendClientClaims = client.AlwaysSendClientClaims,
                EnableLocalLogin = client.EnableLocalLogin,
                IncludeJwtId = client.IncludeJwtId,
                LogoutSessionRequired = client.LogoutSessionRequired,
                LogoutUri = client.LogoutUri,
                PrefixClientClaims = client.PrefixClientClaims,
                RequireConsent = client.RequireConsent,
                RequireSignOutPrompt = client.RequireSignOutPrompt,
                IdentityTokenLifetime = client.IdentityTokenLifetime,
                AccessTokenLifetime = client.AccessTokenLifetime,
                AccessTokenType = client.AccessTokenType,
                AuthorizationCodeLifetime = client.AuthorizationCodeLifetime,
                AbsoluteRefreshTokenLifetime = client.AbsoluteRefreshTokenLifetime,
                SlidingRefreshTokenLifetime = client.SlidingRefreshTokenLifetime,
                UpdateAccessTokenClaimsOnRefresh = client.UpdateAccessTokenOnRefresh,
                RefreshTokenExpiration = client.RefreshTokenExpiration,
                RefreshTokenUsage = client.RefreshTokenUsage,
                AllowedScopes = Values(client.AllowedScopes, x => x.Scope),
                // A configured claim is a value only: it is given the type "claim".
                Claims = Values(client.Claims, x => x.Value).Select(value => new Claim("claim", value)).ToList(),
                AllowedCorsOrigins = Values(client.AllowedCorsOrigins, x => x.Origin),
                AllowedCustomGrantTypes = Values(client.AllowedCustomGrantTypes, x => x.GrantType),
                ClientSecrets = Values(client.ClientSecrets, x => x.Value).Select(value => new Secret(value)).ToList(),
                IdentityProviderRestrictions = Values(client.IdentityProviderRestrictions, x => x.Provider),
                PostLogoutRedirectUris = Values(client.PostLogoutRedirectUris, x => x.Uri),
                // The allowed redirect uris are accepted as redirect uris too.
                RedirectUris = Values(client.RedirectUris, x => x.Uri).Union(Values(client.AllowedRedirectUris, x => x.Uri)).ToList()
            };
        }

        /// <summary>The values of a stored list; a list never stored gives none.</summary>
        private static List<string> Values<T>(IEnumerable<T> items, System.Func<T, string> value) =>
            (items ?? Enumerable.Empty<T>()).Select(value).ToList();
    }
}
