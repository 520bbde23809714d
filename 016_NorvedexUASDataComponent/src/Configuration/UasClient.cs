/*
 * Holds one entry of config.json's Client section as Json.NET fills it. A key missing from the
 * file leaves the initializer here. For example, a client given only ClientId, Flow and Scopes is
 * enabled, asks for consent and issues JWT access tokens lasting an hour.
 */
using IdentityServer3.Core.Models;

namespace Norvedex.UAS.DataComponent.Configuration
{
    /// <summary>
    /// A configured client. Settings left out keep the framework's client defaults; the lists (scopes,
    /// secrets, uris, ...) are ';'-separated.
    /// </summary>
    public class UasClient
    {
        public bool Enabled { get; set; } = true;
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientUri { get; set; }
        public string LogoUri { get; set; }
        public Flows Flow { get; set; } = Flows.Implicit;
        public bool AllowClientCredentialsOnly { get; set; }
        public bool AllowAccessToAllGrantTypes { get; set; }
        public bool AllowAccessToAllScopes { get; set; }
        public bool AllowAccessTokensViaBrowser { get; set; } = true;
        public bool AllowRememberConsent { get; set; } = true;
        public bool AlwaysSendClientClaims { get; set; }
        public bool EnableLocalLogin { get; set; } = true;
        public bool IncludeJwtId { get; set; }
        public bool LogoutSessionRequired { get; set; } = true;
        public string LogoutUri { get; set; }
        public bool PrefixClientClaims { get; set; } = true;
        public bool RequireConsent { get; set; } = true;
        public bool RequireSignOutPrompt { get; set; }
        /// <summary>
        /// Lifetimes are in seconds: 300 is five minutes for identity tokens and authorization
        /// codes, and 3600 is one hour for access tokens.
        /// </summary>
        public int IdentityTokenLifetime { get; set; } = 300;
        public int AccessTokenLifetime { get; set; } = 3600;
        public AccessTokenType AccessTokenType { get; set; } = AccessTokenType.Jwt;
        public int AuthorizationCodeLifetime { get; set; } = 300;
        /// <summary>
        /// 2592000 seconds is 30 days. The sliding lifetime of 1296000 is 15 days and applies only
        /// when RefreshTokenExpiration is Sliding.
        /// </summary>
        public int AbsoluteRefreshTokenLifetime { get; set; } = 2592000;
        public int SlidingRefreshTokenLifetime { get; set; } = 1296000;
        public bool UpdateAccessTokenOnRefresh { get; set; }
        public TokenExpiration RefreshTokenExpiration { get; set; } = TokenExpiration.Absolute;
        /// <summary>
        /// OneTimeOnly means each refresh token is replaced when it is used.
        /// </summary>
        public TokenUsage RefreshTokenUsage { get; set; } = TokenUsage.OneTimeOnly;
        /// <summary>
        /// Each list is ';'-separated; e.g. "openid;profile;read" names three scopes.
        /// </summary>
        public string Scopes { get; set; }
        public string Claims { get; set; }
        public string AllowedCorsOrigins { get; set; }
        public string AllowedCustomGrantTypes { get; set; }
        public string ClientSecret { get; set; }
        public string IdentityProviderRestrictions { get; set; }
        public string PostLogoutRedirectUris { get; set; }
        public string RedirectUris { get; set; }
        public string AllowedRedirectUris { get; set; }
    }
}
