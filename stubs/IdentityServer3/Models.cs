// Stand-in for IdentityServer3's models (IdentityServer3.Core.Models): clients, scopes, the tokens and
// consents the stores keep, and what a user service is given and answers. Defaults are the framework's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace IdentityServer3.Core.Models
{
    public enum ScopeType
    {
        Identity = 0,
        Resource = 1
    }

    public enum Flows
    {
        AuthorizationCode = 0,
        Implicit = 1,
        Hybrid = 2,
        ClientCredentials = 3,
        ResourceOwner = 4,
        Custom = 5
    }

    public enum AccessTokenType
    {
        Jwt = 0,
        Reference = 1
    }

    public enum TokenUsage
    {
        ReUse = 0,
        OneTimeOnly = 1
    }

    public enum TokenExpiration
    {
        Sliding = 0,
        Absolute = 1
    }

    /// <summary>A client secret; shared secrets are kept as the Base64 SHA-256 of the secret.</summary>
    public class Secret
    {
        public Secret()
        {
            Type = "SharedSecret";
        }

        public Secret(string value, string description = null, DateTimeOffset? expiration = null) : this()
        {
            Value = value;
            Description = description;
            Expiration = expiration;
        }

        public string Description { get; set; }
        public string Value { get; set; }
        public DateTimeOffset? Expiration { get; set; }
        public string Type { get; set; }
    }

    public class Client
    {
        public Client()
        {
            Flow = Flows.Implicit;
            ClientSecrets = new List<Secret>();
            AllowedScopes = new List<string>();
            RedirectUris = new List<string>();
            PostLogoutRedirectUris = new List<string>();
            IdentityProviderRestrictions = new List<string>();
            AllowedCustomGrantTypes = new List<string>();
            AllowedCorsOrigins = new List<string>();
            Claims = new List<Claim>();
            Enabled = true;
            EnableLocalLogin = true;
            PrefixClientClaims = true;
            AllowAccessTokensViaBrowser = true;
            LogoutSessionRequired = true;
            AuthorizationCodeLifetime = 300;
            IdentityTokenLifetime = 300;
            AccessTokenLifetime = 3600;
            AbsoluteRefreshTokenLifetime = 2592000;
            SlidingRefreshTokenLifetime = 1296000;
            RefreshTokenUsage = TokenUsage.OneTimeOnly;
            RefreshTokenExpiration = TokenExpiration.Absolute;
            AccessTokenType = AccessTokenType.Jwt;
            RequireConsent = true;
            AllowRememberConsent = true;
        }

        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public List<Secret> ClientSecrets { get; set; }
        public string ClientName { get; set; }
        public string ClientUri { get; set; }
        public string LogoUri { get; set; }
        public bool RequireConsent { get; set; }
        public bool AllowRememberConsent { get; set; }
        public bool AllowAccessTokensViaBrowser { get; set; }
        public Flows Flow { get; set; }
        public bool AllowClientCredentialsOnly { get; set; }
        public List<string> RedirectUris { get; set; }
        public List<string> PostLogoutRedirectUris { get; set; }
        public string LogoutUri { get; set; }
        public bool LogoutSessionRequired { get; set; }
        public bool RequireSignOutPrompt { get; set; }
        public bool AllowAccessToAllScopes { get; set; }
        public List<string> AllowedScopes { get; set; }
        public int IdentityTokenLifetime { get; set; }
        public int AccessTokenLifetime { get; set; }
        public int AuthorizationCodeLifetime { get; set; }
        public int AbsoluteRefreshTokenLifetime { get; set; }
        public int SlidingRefreshTokenLifetime { get; set; }
        public TokenUsage RefreshTokenUsage { get; set; }
        public bool UpdateAccessTokenClaimsOnRefresh { get; set; }
        public TokenExpiration RefreshTokenExpiration { get; set; }
        public AccessTokenType AccessTokenType { get; set; }
        public bool EnableLocalLogin { get; set; }
        public List<string> IdentityProviderRestrictions { get; set; }
        public bool IncludeJwtId { get; set; }
        public List<Claim> Claims { get; set; }
        public bool AlwaysSendClientClaims { get; set; }
        public bool PrefixClientClaims { get; set; }
        public bool AllowAccessToAllCustomGrantTypes { get; set; }
        public List<string> AllowedCustomGrantTypes { get; set; }
        public List<string> AllowedCorsOrigins { get; set; }
    }

    public class ScopeClaim
    {
        public ScopeClaim()
        {
        }

        public ScopeClaim(string name, bool alwaysInclude = false)
        {
            Name = name;
            AlwaysIncludeInIdToken = alwaysInclude;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public bool AlwaysIncludeInIdToken { get; set; }
    }

    public class Scope
    {
        /// <summary>
        /// This stub has no scope secrets and no AllowUnrestrictedIntrospection, both of which
        /// IdentityServer3's Scope has.
        /// </summary>
        public Scope()
        {
            Type = ScopeType.Resource;
            Claims = new List<ScopeClaim>();
            Enabled = true;
            ShowInDiscoveryDocument = true;
        }

        public bool Enabled { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }
        public bool Emphasize { get; set; }
        public ScopeType Type { get; set; }
        public List<ScopeClaim> Claims { get; set; }
        public bool IncludeAllClaimsForUser { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
    }

    /// <summary>What every stored token, code and consent tells about itself.</summary>
    public interface ITokenMetadata
    {
        string SubjectId { get; }
        string ClientId { get; }
        IEnumerable<string> Scopes { get; }
    }

    /// <summary>An access or identity token; a reference access token is kept under its handle.</summary>
    public class Token : ITokenMetadata
    {
        public Token()
        {
            Version = 3;
            Type = Constants.TokenTypes.AccessToken;
            CreationTime = DateTimeOffset.UtcNow;
            Claims = new List<Claim>();
        }

        public Token(string tokenType) : this()
        {
            Type = tokenType;
        }

        public string Audience { get; set; }
        public string Issuer { get; set; }
        public DateTimeOffset CreationTime { get; set; }
        public int Lifetime { get; set; }
        public string Type { get; set; }
        public Client Client { get; set; }
        public List<Claim> Claims { get; set; }
        public int Version { get; set; }

        public string SubjectId => Claims.Where(x => x.Type == Constants.ClaimTypes.Subject).Select(x => x.Value).SingleOrDefault();

        public string ClientId => Client.ClientId;

        public IEnumerable<string> Scopes => Claims.Where(x => x.Type == Constants.ClaimTypes.Scope).Select(x => x.Value);
    }

    public class RefreshToken : ITokenMetadata
    {
        public RefreshToken()
        {
            Version = 4;
        }

        public DateTimeOffset CreationTime { get; set; }
        public int LifeTime { get; set; }
        public Token AccessToken { get; set; }
        public ClaimsPrincipal Subject { get; set; }
        public int Version { get; set; }

        public string ClientId => AccessToken.ClientId;

        public string SubjectId => AccessToken.SubjectId;

        public IEnumerable<string> Scopes => AccessToken.Scopes;
    }

    public class AuthorizationCode : ITokenMetadata
    {
        public AuthorizationCode()
        {
            CreationTime = DateTimeOffset.UtcNow;
        }

        public DateTimeOffset CreationTime { get; set; }
        public Client Client { get; set; }
        public ClaimsPrincipal Subject { get; set; }
        public bool IsOpenId { get; set; }
        public IEnumerable<Scope> RequestedScopes { get; set; }
        public string RedirectUri { get; set; }
        public string Nonce { get; set; }
        public bool WasConsentShown { get; set; }
        public string SessionId { get; set; }

        public string SubjectId => Subject?.FindFirst(Constants.ClaimTypes.Subject)?.Value;

        public string ClientId => Client.ClientId;

        public IEnumerable<string> Scopes => RequestedScopes.Select(x => x.Name);
    }

    /// <summary>The scopes a user allowed a client.</summary>
    public class Consent : ITokenMetadata
    {
        public string Subject { get; set; }
        public string ClientId { get; set; }
        public IEnumerable<string> Scopes { get; set; }

        string ITokenMetadata.SubjectId => Subject;
    }

    public abstract class Message
    {
        protected Message()
        {
            Created = DateTimeOffset.UtcNow.UtcTicks;
        }

        public long Created { get; set; }
    }

    /// <summary>What the authorize request asked of the login: client, provider, acr values.</summary>
    public class SignInMessage : Message
    {
        public SignInMessage()
        {
            AcrValues = Enumerable.Empty<string>();
        }

        public string ReturnUrl { get; set; }
        public string ClientId { get; set; }
        public string IdP { get; set; }
        public string Tenant { get; set; }
        public string DisplayMode { get; set; }
        public string UiLocales { get; set; }
        public string LoginHint { get; set; }
        public IEnumerable<string> AcrValues { get; set; }
    }

    /// <summary>What a sign-out was asked for: by which client, and where to go back to.</summary>
    public class SignOutMessage : Message
    {
        public string ClientId { get; set; }
        public string ReturnUrl { get; set; }
    }

    /// <summary>A user service's answer: the signed-in user, or the error to show.</summary>
    public class AuthenticateResult
    {
        /// <summary>
        /// Only error and full sign-in results can be made here. IdentityServer3 also has partial
        /// sign-in constructors that take a redirect path and set IsPartialSignIn.
        /// </summary>
        public AuthenticateResult(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage)) throw new ArgumentNullException(nameof(errorMessage));
            ErrorMessage = errorMessage;
        }

        public AuthenticateResult(string subject, string name, IEnumerable<Claim> claims = null,
            string identityProvider = Constants.BuiltInIdentityProvider, string authenticationMethod = null)
        {
            if (string.IsNullOrWhiteSpace(subject)) throw new ArgumentNullException(nameof(subject));
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException(nameof(name));
            if (string.IsNullOrWhiteSpace(identityProvider)) throw new ArgumentNullException(nameof(identityProvider));
            if (string.IsNullOrWhiteSpace(authenticationMethod))
                authenticationMethod = identityProvider == Constants.BuiltInIdentityProvider
                    ? Constants.AuthenticationMethods.Password
                    : Constants.AuthenticationMethods.External;

            var identity = new ClaimsIdentity(new[]
            {
                new Claim(Constants.ClaimTypes.Subject, subject),
                new Claim(Constants.ClaimTypes.Name, name),
                new Claim(Constants.ClaimTypes.AuthenticationMethod, authenticationMethod),
                new Claim(Constants.ClaimTypes.IdentityProvider, identityProvider),
                new Claim(Constants.ClaimTypes.AuthenticationTime, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer)
            }, Constants.PrimaryAuthenticationType, Constants.ClaimTypes.Name, Constants.ClaimTypes.Role);
            if (claims != null)
                identity.AddClaims(claims.Where(x => !Constants.OidcProtocolClaimTypes.Contains(x.Type) && x.Type != Constants.ClaimTypes.Name));
            User = new ClaimsPrincipal(identity);
        }

        public ClaimsPrincipal User { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool IsError => !string.IsNullOrWhiteSpace(ErrorMessage);

        public bool HasSubject => User?.FindFirst(Constants.ClaimTypes.Subject) != null;
    }

    public class PreAuthenticationContext
    {
        public SignInMessage SignInMessage { get; set; }
        public AuthenticateResult AuthenticateResult { get; set; }
        public bool ShowLoginPageOnErrorResult { get; set; }
    }

    public class LocalAuthenticationContext
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public SignInMessage SignInMessage { get; set; }
        public AuthenticateResult AuthenticateResult { get; set; }
    }

    /// <summary>The user an external provider signed in: provider name, its id for the user, its claims.</summary>
    public class ExternalIdentity
    {
        public ExternalIdentity()
        {
            Claims = Enumerable.Empty<Claim>();
        }

        public string Provider { get; set; }
        public string ProviderId { get; set; }
        public IEnumerable<Claim> Claims { get; set; }
    }

    public class ExternalAuthenticationContext
    {
        public ExternalIdentity ExternalIdentity { get; set; }
        public SignInMessage SignInMessage { get; set; }
        public AuthenticateResult AuthenticateResult { get; set; }
    }

    public class PostAuthenticationContext
    {
        public SignInMessage SignInMessage { get; set; }
        public AuthenticateResult AuthenticateResult { get; set; }
    }

    public class SignOutContext
    {
        public ClaimsPrincipal Subject { get; set; }
        public string ClientId { get; set; }
    }

    /// <summary>The claims asked of the user service for a token or the userinfo endpoint; it answers in IssuedClaims.</summary>
    public class ProfileDataRequestContext
    {
        public ProfileDataRequestContext()
        {
            IssuedClaims = Enumerable.Empty<Claim>();
        }

        public ProfileDataRequestContext(ClaimsPrincipal subject, Client client, string caller, IEnumerable<string> requestedClaimTypes = null) : this()
        {
            Subject = subject;
            Client = client;
            Caller = caller;
            RequestedClaimTypes = requestedClaimTypes;
            AllClaimsRequested = requestedClaimTypes == null;
        }

        public ClaimsPrincipal Subject { get; set; }
        public Client Client { get; set; }
        public string Caller { get; set; }
        public bool AllClaimsRequested { get; set; }
        public IEnumerable<string> RequestedClaimTypes { get; set; }
        public IEnumerable<Claim> IssuedClaims { get; set; }
    }

    public class IsActiveContext
    {
        public IsActiveContext(ClaimsPrincipal subject, Client client)
        {
            Subject = subject;
            Client = client;
            IsActive = true;
        }

        public ClaimsPrincipal Subject { get; private set; }
        public Client Client { get; private set; }
        public bool IsActive { get; set; }
    }
}
