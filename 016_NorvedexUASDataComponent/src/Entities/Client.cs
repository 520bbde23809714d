using System;
using System.Collections.Generic;
using IdentityServer3.Core.Models;

namespace Norvedex.UAS.DataComponent.Entities
{
    /// <summary>
    /// A client as the data components keep it (JSON in Redis and SQL Server, serialized in NCache):
    /// the settings of a configured client, its ';'-lists as item collections and its secrets hashed.
    /// </summary>
    [Serializable]
    public class Client
    {
        public int Id { get; set; }
        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientUri { get; set; }
        public string LogoUri { get; set; }
        public Flows Flow { get; set; }
        public bool AllowClientCredentialsOnly { get; set; }
        public bool AllowAccessToAllGrantTypes { get; set; }
        public bool AllowAccessToAllScopes { get; set; }
        public bool AllowAccessTokensViaBrowser { get; set; }
        public bool AllowRememberConsent { get; set; }
        public bool AlwaysSendClientClaims { get; set; }
        public bool EnableLocalLogin { get; set; }
        public bool IncludeJwtId { get; set; }
        public bool LogoutSessionRequired { get; set; }
        public string LogoutUri { get; set; }
        public bool PrefixClientClaims { get; set; }
        public bool RequireConsent { get; set; }
        public bool RequireSignOutPrompt { get; set; }
        public int IdentityTokenLifetime { get; set; }
        public int AccessTokenLifetime { get; set; }
        public AccessTokenType AccessTokenType { get; set; }
        public int AuthorizationCodeLifetime { get; set; }
        public int AbsoluteRefreshTokenLifetime { get; set; }
        public int SlidingRefreshTokenLifetime { get; set; }
        public bool UpdateAccessTokenOnRefresh { get; set; }
        public TokenExpiration RefreshTokenExpiration { get; set; }
        public TokenUsage RefreshTokenUsage { get; set; }
        public ICollection<ClientScope> AllowedScopes { get; set; }
        public ICollection<ClientClaim> Claims { get; set; }
        public ICollection<ClientCorsOrigin> AllowedCorsOrigins { get; set; }
        public ICollection<ClientCustomGrantType> AllowedCustomGrantTypes { get; set; }
        public ICollection<ClientSecret> ClientSecrets { get; set; }
        public ICollection<ClientIdPRestriction> IdentityProviderRestrictions { get; set; }
        public ICollection<ClientPostLogoutRedirectUri> PostLogoutRedirectUris { get; set; }
        public ICollection<ClientRedirectUri> RedirectUris { get; set; }
        public ICollection<ClientRedirectUri> AllowedRedirectUris { get; set; }
    }

    [Serializable]
    public class ClientScope
    {
        public int Id { get; set; }
        public string Scope { get; set; }
    }

    [Serializable]
    public class ClientClaim
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A secret as the Base64 SHA-256 of the configured text.</summary>
    [Serializable]
    public class ClientSecret
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class ClientCustomGrantType
    {
        public int Id { get; set; }
        public string GrantType { get; set; }
    }

    [Serializable]
    public class ClientIdPRestriction
    {
        public int Id { get; set; }
        public string Provider { get; set; }
    }

    [Serializable]
    public class ClientPostLogoutRedirectUri
    {
        public int Id { get; set; }
        public string Uri { get; set; }
    }

    [Serializable]
    public class ClientRedirectUri
    {
        public int Id { get; set; }
        public string Uri { get; set; }
    }

    /// <summary>
    /// An origin allowed to call the server from a browser: in a client's list (no ClientId), or in
    /// the CORS store, where it names the client it was configured for.
    /// </summary>
    [Serializable]
    public class ClientCorsOrigin
    {
        public int Id { get; set; }
        public string ClientId { get; set; }
        public string Origin { get; set; }
    }
}
