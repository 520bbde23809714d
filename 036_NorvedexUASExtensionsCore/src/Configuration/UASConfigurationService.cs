/*
 * Loads the authentication settings once per process through the plugin container and turns them
 * into IdentityServer3 objects: clients, scopes, CORS origins, external identity providers and the
 * server options. Every instance method reads the same static settings, which Init fills on the
 * first successful Instance access, so Instance must be reached before any of them runs.
 * GetIdentityServerOptions writes default sub-sections back into those shared settings, so
 * GetConfiguration afterwards returns the filled-in object. Per-client lists arrive as
 * semicolon-separated strings, and small helpers split them into entries numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.UAS.DataComponent.Configuration;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Extensions;
using Norvedex.WebServiceFactory.Extensions.Core;
using IdentityServer3.Core.Configuration;
using Norvedex.WebServiceFactory.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace Norvedex.UAS.Extensions.Core.Configuration
{
    /// <summary>
    /// Process-wide holder of the authentication settings. They are read once, on the first access to
    /// Instance that succeeds, and shared by every later caller.
    /// </summary>
    public sealed class UasConfigurationService
    {
        /// <summary>
        /// Assigned only after Init finishes, and read or written only while mylock is held.
        /// </summary>
        private static UasConfigurationService instance = null;
        private static readonly object mylock = new object();

        public static UasConfigurationService Instance
        {
            get
            {
                // The lock is taken on every read, not just the first, so the null check and the
                // assignment below act as one step.
                lock (mylock)
                {
                    if (instance == null)
                    {
                        // Init runs before the instance is assigned, inside the lock, so no other
                        // thread can see the instance before the settings are loaded, and an Init
                        // that throws leaves no instance: the next access tries again.
                        Init();
                        instance = new UasConfigurationService();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Shared by every instance method. It stays null until Init succeeds, and
        /// GetIdentityServerOptions later fills it in place wherever a section is missing.
        /// </summary>
        private static AuthenticationElement _configurationAuthentication;

        private static void Init()
        {
            // The settings come from this provider's UasConfiguration, and only its
            // AuthenticationElement is kept.
            Norvedex.WebServiceFactory.Interfaces.IServiceProvider provider = PluginContainer.GetService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>();

            _configurationAuthentication = provider.GetConfiguration<UasConfiguration>().AuthenticationElement;

            // Logged at debug level through the resolver below, so members named for passwords or
            // secrets stay out of the JSON. With no logger the null-conditional call skips the
            // whole argument, so nothing is serialized.
            provider.Logger?.Debug(typeof(UasConfigurationService),"Authentication configuration : " + JsonConvert.SerializeObject(_configurationAuthentication, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new SecretFreeContractResolver() }));
        }

        /// <summary>
        /// Json.NET contract resolver used only for the debug dump in Init. It covers the members
        /// of nested objects as well, because each contract is built through it.
        /// </summary>
        private sealed class SecretFreeContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                // The base resolver builds the property as usual, and only its ShouldSerialize is
                // changed afterwards.
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Falls back to an empty string so that IndexOf never runs on null.
                string name = property.PropertyName ?? string.Empty;
                // Matches anywhere in the name and ignores case, so "ClientSecret" and
                // "passwordHash" are both dropped while "Name" is kept. The test uses the
                // serialized name, so a member renamed through a JSON attribute is judged by its
                // new name.
                if (name.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Secret", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The property stays in the contract but is never written.
                    property.ShouldSerialize = _ => false;
                }
                return property;
            }
        }

        /// <summary>
        /// Builds the global CORS list by pairing each entry of Cors.Url with the Cors.Client entry
        /// that has the same key.
        /// </summary>
        public List<ClientCorsOrigin> GetCors()
        {
            List<ClientCorsOrigin> clientCorsOrigin = new List<ClientCorsOrigin>();

            // Ids count only the origins actually emitted, so skipped entries leave no gaps. For
            // example, Url {a: o1, b: empty, c: o3} with Client {a: web, c: api} gives o1 Id 1 and
            // o3 Id 2.
            int count = 1;
            // If either side is missing the result is an empty list. The Cors section itself is
            // dereferenced without a check.
            if (_configurationAuthentication.Cors.Url != null && _configurationAuthentication.Cors.Client != null)
            {
                // URL entries with a null or empty value are skipped before any client lookup.
                foreach (KeyValuePair<string, string> url in _configurationAuthentication.Cors.Url.Where(url => !string.IsNullOrEmpty(url.Value)).ToList())
                {
                    // First throws InvalidOperationException when no client entry shares the key,
                    // so every non-empty URL needs a matching client entry.
                    KeyValuePair<string, string> client = _configurationAuthentication.Cors.Client.First(x => x.Key == url.Key);

                    // A matching client with an empty value drops the origin and does not advance
                    // count.
                    if (!string.IsNullOrEmpty(client.Value))
                    {
                        ClientCorsOrigin corsOrigin = new ClientCorsOrigin
                        {
                            Id = count,
                            ClientId = client.Value,
                            Origin = url.Value
                        };
                        clientCorsOrigin.Add(corsOrigin);

                        count++;
                    }
                }
            }

            return clientCorsOrigin;
        }

        /// <summary>
        /// Maps each configured provider name to its parameter dictionary, in the dictionary's
        /// enumeration order.
        /// </summary>
        public List<IdentityProvider> GetIdentityProviders()
        {
            Dictionary<string, Dictionary<string, object>> providers = _configurationAuthentication.Providers;

            // A missing Providers section throws rather than returning an empty list. An empty
            // dictionary still gives an empty list.
            if (providers == null)
            {
                throw new ArgumentNullException("identityProviders");
            }

            return providers.Select(uasIdentityProvider => new IdentityProvider
            {
                Name = uasIdentityProvider.Key,
                Parameters = uasIdentityProvider.Value
            }).ToList();
        }

        /// <summary>
        /// Always starts with the standard scopes built from the settings, then appends the
        /// configured Scopes values in dictionary order. The keys of Scopes are not used.
        /// </summary>
        public List<Scope> GetScopes()
        {
            List<Scope> scopes = new List<Scope>();
            
            scopes.AddRange(StandardScopes.All(_configurationAuthentication));

            // When Scopes is null the lifted comparison is false, so a null or an empty Scopes
            // adds nothing.
            if (_configurationAuthentication.Scopes?.Count > 0)
            {
                scopes.AddRange(_configurationAuthentication.Scopes.Select(scope => scope.Value));
            }

            return scopes;
        }

        /// <summary>
        /// Converts each configured client into an IdentityServer3 Client. Scalar settings are
        /// copied one to one, and the semicolon-separated lists are expanded through the helpers
        /// below.
        /// </summary>
        public List<Client> GetClients()
        {
            Dictionary<string, UasClient> clientConfigurations = _configurationAuthentication.Clients;

            // A missing Clients section throws. An empty dictionary gives an empty list.
            if (clientConfigurations == null)
            {
                throw new ArgumentNullException("clientConfiguration");
            }

            List<Client> clients = new List<Client>();

            // Ids follow the enumeration order of the dictionary values and start at 1 on every
            // call. The dictionary keys are not used.
            int id = 1;
            // Each value yields exactly one Client and none is skipped, so an entry with Enabled
            // false still takes an Id.
            foreach (UasClient clientConfiguration in clientConfigurations.Values)
            {
                // RedirectUris and AllowedRedirectUris go through the same parser, and each list
                // restarts its own Ids at 1.
                Client client = new Client
                {
                    AllowClientCredentialsOnly = clientConfiguration.AllowClientCredentialsOnly,
                    AbsoluteRefreshTokenLifetime = clientConfiguration.AbsoluteRefreshTokenLifetime,
                    Enabled = clientConfiguration.Enabled,
                    Id = id,
                    AccessTokenLifetime = clientConfiguration.AccessTokenLifetime,
                    AccessTokenType = clientConfiguration.AccessTokenType,
                    AllowAccessToAllGrantTypes = clientConfiguration.AllowAccessToAllGrantTypes,
                    AllowAccessToAllScopes = clientConfiguration.AllowAccessToAllScopes,
                    AllowAccessTokensViaBrowser = clientConfiguration.AllowAccessTokensViaBrowser,
                    AllowRememberConsent = clientConfiguration.AllowRememberConsent,
                    AlwaysSendClientClaims = clientConfiguration.AlwaysSendClientClaims,
                    AuthorizationCodeLifetime = clientConfiguration.AuthorizationCodeLifetime,
                    ClientId = clientConfiguration.ClientId,
                    ClientName = clientConfiguration.ClientName,
                    ClientUri = clientConfiguration.ClientUri,
                    EnableLocalLogin = clientConfiguration.EnableLocalLogin,
                    Flow = clientConfiguration.Flow,
                    IdentityTokenLifetime = clientConfiguration.IdentityTokenLifetime,
                    IncludeJwtId = clientConfiguration.IncludeJwtId,
                    LogoUri = clientConfiguration.LogoUri,
                    LogoutSessionRequired = clientConfiguration.LogoutSessionRequired,
                    LogoutUri = clientConfiguration.LogoutUri,
                    PrefixClientClaims = clientConfiguration.PrefixClientClaims,
                    RequireConsent = clientConfiguration.RequireConsent,
                    RequireSignOutPrompt = clientConfiguration.RequireSignOutPrompt,
                    SlidingRefreshTokenLifetime = clientConfiguration.SlidingRefreshTokenLifetime,
                    UpdateAccessTokenOnRefresh = clientConfiguration.UpdateAccessTokenOnRefresh,
                    RefreshTokenExpiration = clientConfiguration.RefreshTokenExpiration,
                    RefreshTokenUsage = clientConfiguration.RefreshTokenUsage,
                    AllowedScopes = GetScopes(clientConfiguration.Scopes),
                    Claims = GetClaims(clientConfiguration.Claims),
                    AllowedCorsOrigins = GetCors(clientConfiguration.AllowedCorsOrigins),
                    AllowedCustomGrantTypes = GetAllowedCustomGrantTypes(clientConfiguration.AllowedCustomGrantTypes),
                    ClientSecrets = GetClientSecrets(clientConfiguration.ClientSecret),
                    IdentityProviderRestrictions = GetIdentityProviderRestrictions(clientConfiguration.IdentityProviderRestrictions),
                    PostLogoutRedirectUris = GetPostLogoutRedirectUris(clientConfiguration.PostLogoutRedirectUris),
                    RedirectUris = GetRedirectUris(clientConfiguration.RedirectUris),
                    AllowedRedirectUris = GetRedirectUris(clientConfiguration.AllowedRedirectUris)
                };

                clients.Add(client);

                id++;
            }

            return clients;
        }

        /// <summary>
        /// Splits on ';' without trimming and without removing empty pieces. "a;;b" gives three
        /// restrictions with Ids 1 to 3, the middle one empty, and "a;" gives two. Null or empty
        /// input gives an empty list, never null.
        /// </summary>
        private static ICollection<ClientIdPRestriction> GetIdentityProviderRestrictions(string identityProviderRestrictions)
        {
            if (string.IsNullOrEmpty(identityProviderRestrictions))
            {
                return new List<ClientIdPRestriction>();
            }

            ICollection<ClientIdPRestriction> clientIdPRestrictions = new List<ClientIdPRestriction>();
            int id = 1;
            foreach (string restriction in identityProviderRestrictions.Split(';'))
            {
                ClientIdPRestriction clientIdPRestriction = new ClientIdPRestriction
                {
                    Id = id,
                    Provider = restriction
                };
                id++;
                clientIdPRestrictions.Add(clientIdPRestriction);
            }

            return clientIdPRestrictions;
        }

        /// <summary>
        /// Uses the same splitting rules as GetIdentityProviderRestrictions, with one post-logout
        /// URI per piece.
        /// </summary>
        private static ICollection<ClientPostLogoutRedirectUri> GetPostLogoutRedirectUris(string postLogoutRedirectUris)
        {
            if (string.IsNullOrEmpty(postLogoutRedirectUris))
            {
                return new List<ClientPostLogoutRedirectUri>();
            }

            ICollection<ClientPostLogoutRedirectUri> clientPostLogoutRedirectUris = new List<ClientPostLogoutRedirectUri>();
            int id = 1;
            foreach (string url in postLogoutRedirectUris.Split(';'))
            {
                ClientPostLogoutRedirectUri clientPostLogoutRedirectUri = new ClientPostLogoutRedirectUri
                {
                    Id = id,
                    Uri = url
                };
                id++;
                clientPostLogoutRedirectUris.Add(clientPostLogoutRedirectUri);
            }

            return clientPostLogoutRedirectUris;
        }

        /// <summary>
        /// Splits like the other helpers, but each piece is passed through Sha256() and only that
        /// result is stored on the ClientSecret.
        /// </summary>
        private static ICollection<ClientSecret> GetClientSecrets(string lstClientSecret)
        {
            if (string.IsNullOrEmpty(lstClientSecret))
            {
                return new List<ClientSecret>();
            }

            ICollection<ClientSecret> clientSecrets = new List<ClientSecret>();
            int id = 1;
            foreach (string secret in lstClientSecret.Split(';'))
            {
                ClientSecret clientSecret = new ClientSecret
                {
                    Id = id,
                    Value = secret.Sha256()
                };
                id++;
                clientSecrets.Add(clientSecret);
            }

            return clientSecrets;
        }

        /// <summary>
        /// One custom grant type per ';' piece, kept exactly as written.
        /// </summary>
        private static ICollection<ClientCustomGrantType> GetAllowedCustomGrantTypes(string clientAllowedCustomGrantTypes)
        {
            if (string.IsNullOrEmpty(clientAllowedCustomGrantTypes))
            {
                return new List<ClientCustomGrantType>();
            }

            ICollection<ClientCustomGrantType> clientCustomGrantTypes = new List<ClientCustomGrantType>();
            int id = 1;
            foreach (string grant in clientAllowedCustomGrantTypes.Split(';'))
            {
                ClientCustomGrantType clientCustomGrantType = new ClientCustomGrantType
                {
                    Id = id,
                    GrantType = grant
                };
                id++;
                clientCustomGrantTypes.Add(clientCustomGrantType);
            }

            return clientCustomGrantTypes;
        }

        /// <summary>
        /// Used for both redirect lists of a client, with each piece becoming one URI.
        /// </summary>
        private static ICollection<ClientRedirectUri> GetRedirectUris(string clientRedirectUris)
        {
            if (string.IsNullOrEmpty(clientRedirectUris))
            {
                return new List<ClientRedirectUri>();
            }

            ICollection<ClientRedirectUri> clientRedirectUri = new List<ClientRedirectUri>();
            int id = 1;
            foreach (string origin in clientRedirectUris.Split(';'))
            {
                ClientRedirectUri clientCorsOrigin = new ClientRedirectUri
                {
                    Id = id,
                    Uri = origin
                };
                id++;
                clientRedirectUri.Add(clientCorsOrigin);
            }

            return clientRedirectUri;
        }

        /// <summary>
        /// Per-client CORS origins. Unlike the parameterless GetCors, these set no ClientId and are
        /// numbered separately for each client.
        /// </summary>
        private static ICollection<ClientCorsOrigin> GetCors(string allowedCorsOrigins)
        {
            if (string.IsNullOrEmpty(allowedCorsOrigins))
            {
                return new List<ClientCorsOrigin>();
            }

            ICollection<ClientCorsOrigin> clientCorsOrigins = new List<ClientCorsOrigin>();
            int id = 1;
            foreach (string origin in allowedCorsOrigins.Split(';'))
            {
                ClientCorsOrigin clientCorsOrigin = new ClientCorsOrigin
                {
                    Id = id,
                    Origin = origin
                };
                id++;
                clientCorsOrigins.Add(clientCorsOrigin);
            }

            return clientCorsOrigins;
        }

        /// <summary>
        /// Each piece is stored as the Value of one claim.
        /// </summary>
        private static ICollection<ClientClaim> GetClaims(string claims)
        {
            if (string.IsNullOrEmpty(claims))
            {
                return new List<ClientClaim>();
            }

            ICollection<ClientClaim> clientCorsOrigins = new List<ClientClaim>();
            int id = 1;
            foreach (string claim in claims.Split(';'))
            {
                ClientClaim clientClaim = new ClientClaim
                {
                    Id = id,
                    Value = claim
                };
                id++;
                clientCorsOrigins.Add(clientClaim);
            }

            return clientCorsOrigins;
        }

        /// <summary>
        /// Each piece becomes one allowed scope name for the client.
        /// </summary>
        private static ICollection<ClientScope> GetScopes(string scopes)
        {
            if (string.IsNullOrEmpty(scopes))
            {
                return new List<ClientScope>();
            }

            ICollection<ClientScope> clientScopes = new List<ClientScope>();
            int id = 1;
            foreach (string sc in scopes.Split(';'))
            {
                ClientScope clientScope = new ClientScope
                {
                    Id = id,
                    Scope = sc
                };
                id++;
                clientScopes.Add(clientScope);
            }

            return clientScopes;
        }

        /// <summary>
        /// Builds the options from the settings, then attaches the plugin's service factory and its
        /// provider setup hook.
        /// </summary>
        public IdentityServerOptions GetIdentityServerOptions(IIdentityServerFactoryFabric identityServerServiceFactory)
        {
            IdentityServerOptions identityServerOptions = GetIdentityServerOptions();
            identityServerOptions.Factory = identityServerServiceFactory.GetIdentityServerServiceFactory();
            // This must follow the call above, because that call replaces AuthenticationOptions
            // with a new object and would discard an earlier assignment. The method group is
            // stored and not invoked here, so the fabric configures the providers only when the
            // options invoke it.
            identityServerOptions.AuthenticationOptions.IdentityProviders = identityServerServiceFactory.ConfigureIdentityProviders;

            return identityServerOptions;
        }

        /// <summary>
        /// Copies each settings section into the matching IdentityServer3 options object. A missing
        /// section is replaced by a new default object that is written back into the shared
        /// settings, so later callers and GetConfiguration see it too. Some values are fixed here
        /// whatever the settings say.
        /// </summary>
        private IdentityServerOptions GetIdentityServerOptions()
        {
            IdentityServerOptions identityServerOptions = new IdentityServerOptions();
            identityServerOptions.SiteName = _configurationAuthentication.SiteName;
            identityServerOptions.EnableWelcomePage = false;
            identityServerOptions.PublicOrigin = _configurationAuthentication.PublicOrigin;
            identityServerOptions.RequireSsl = _configurationAuthentication.RequireSsl;
            identityServerOptions.LoggingOptions = new LoggingOptions();
            // Logging gets its default first because its Verbose flag is also read near the end of
            // the method.
            if (_configurationAuthentication.Logging == null)
            {
                _configurationAuthentication.Logging = new UasLogging();
            }
            identityServerOptions.LoggingOptions.EnableWebApiDiagnostics = _configurationAuthentication.Logging.EnableWebApiDiagnostics;
            identityServerOptions.LoggingOptions.EnableKatanaLogging = _configurationAuthentication.Logging.EnableKatanaLogging;
            identityServerOptions.LoggingOptions.EnableHttpLogging = _configurationAuthentication.Logging.EnableHttpLogging;
            identityServerOptions.LoggingOptions.WebApiDiagnosticsIsVerbose = _configurationAuthentication.Logging.WebApiDiagnosticsIsVerbose;
            identityServerOptions.EventsOptions = new EventsOptions();
            if (_configurationAuthentication.Event == null)
            {
                _configurationAuthentication.Event = new UasEvent();
            }
            identityServerOptions.EventsOptions.RaiseErrorEvents = _configurationAuthentication.Event.RaiseErrorEvents;
            identityServerOptions.EventsOptions.RaiseFailureEvents = _configurationAuthentication.Event.RaiseFailureEvents;
            identityServerOptions.EventsOptions.RaiseInformationEvents = _configurationAuthentication.Event.RaiseInformationEvents;
            identityServerOptions.EventsOptions.RaiseSuccessEvents = _configurationAuthentication.Event.RaiseSuccessEvents;
            identityServerOptions.AuthenticationOptions = new AuthenticationOptions();
            if (_configurationAuthentication.Authentication == null)
            {
                _configurationAuthentication.Authentication = new UasAuthentication();
            }
            identityServerOptions.AuthenticationOptions.EnableLocalLogin = _configurationAuthentication.Authentication.EnableLocalLogin;
            identityServerOptions.AuthenticationOptions.EnableSignOutPrompt = _configurationAuthentication.Authentication.EnableSignOutPrompt;
            identityServerOptions.AuthenticationOptions.EnableLoginHint = _configurationAuthentication.Authentication.EnableLoginHint;
            identityServerOptions.AuthenticationOptions.RememberLastUsername = _configurationAuthentication.Authentication.RememberLastUsername;
            identityServerOptions.AuthenticationOptions.RequireSignOutPrompt = _configurationAuthentication.Authentication.RequireSignOutPrompt;
            identityServerOptions.AuthenticationOptions.SignInMessageThreshold = _configurationAuthentication.Authentication.SignInMessageThreshold;
            identityServerOptions.AuthenticationOptions.EnablePostSignOutAutoRedirect = _configurationAuthentication.Authentication.EnablePostSignOutAutoRedirect;
            identityServerOptions.AuthenticationOptions.EnableAutoCallbackForFederatedSignout = _configurationAuthentication.Authentication.EnableAutoCallbackForFederatedSignout;
            identityServerOptions.AuthenticationOptions.PostSignOutAutoRedirectDelay = _configurationAuthentication.Authentication.PostSignOutAutoRedirectDelay;
            identityServerOptions.AuthenticationOptions.RequireAuthenticatedUserForSignOutMessage = _configurationAuthentication.Authentication.RequireAuthenticatedUserForSignOutMessage;
            identityServerOptions.AuthenticationOptions.InvalidSignInRedirectUrl = _configurationAuthentication.Authentication.InvalidSignInRedirectUrl;
            identityServerOptions.AuthenticationOptions.CookieOptions = new CookieOptions();
            if (_configurationAuthentication.Cookie == null)
            {
                _configurationAuthentication.Cookie = new UasCookie();
            }
            // Remember-me and the cookie path are fixed here; only SlidingExpiration comes from
            // the settings.
            identityServerOptions.AuthenticationOptions.CookieOptions.AllowRememberMe = false;
            identityServerOptions.AuthenticationOptions.CookieOptions.SlidingExpiration = _configurationAuthentication.Cookie.SlidingExpiration;
            identityServerOptions.AuthenticationOptions.CookieOptions.Path = "/UAS";
            identityServerOptions.CspOptions = new CspOptions();
            // CSP is always enabled; only the source lists come from the settings.
            identityServerOptions.CspOptions.Enabled = true;
            if (_configurationAuthentication.Csp == null)
            {
                _configurationAuthentication.Csp = new UasCsp();
            }
            identityServerOptions.CspOptions.ConnectSrc = _configurationAuthentication.Csp?.ConnectSrc;
            identityServerOptions.CspOptions.FontSrc = _configurationAuthentication.Csp?.FontSrc;
            identityServerOptions.CspOptions.FrameSrc = _configurationAuthentication.Csp?.FrameSrc;
            identityServerOptions.CspOptions.ImgSrc = _configurationAuthentication.Csp?.ImgSrc;
            identityServerOptions.CspOptions.ScriptSrc = _configurationAuthentication.Csp?.ScriptSrc;
            identityServerOptions.CspOptions.StyleSrc = _configurationAuthentication.Csp?.StyleSrc;
            identityServerOptions.DiscoveryOptions = new DiscoveryOptions();
            if (_configurationAuthentication.Discovery == null)
            {
                _configurationAuthentication.Discovery = new UasDiscovery();
            }
            identityServerOptions.DiscoveryOptions.ShowClaims = _configurationAuthentication.Discovery.ShowClaims;
            identityServerOptions.DiscoveryOptions.ShowGrantTypes = _configurationAuthentication.Discovery.ShowGrantTypes;
            identityServerOptions.DiscoveryOptions.ShowCustomGrantTypes = _configurationAuthentication.Discovery.ShowCustomGrantTypes;
            identityServerOptions.DiscoveryOptions.ShowEndpoints = _configurationAuthentication.Discovery.ShowEndpoints;
            identityServerOptions.DiscoveryOptions.ShowIdentityScopes = _configurationAuthentication.Discovery.ShowIdentityScopes;
            identityServerOptions.DiscoveryOptions.ShowKeySet = _configurationAuthentication.Discovery.ShowKeySet;
            identityServerOptions.DiscoveryOptions.ShowResourceScopes = _configurationAuthentication.Discovery.ShowResourceScopes;
            identityServerOptions.DiscoveryOptions.ShowResponseModes = _configurationAuthentication.Discovery.ShowResponseModes;
            identityServerOptions.DiscoveryOptions.ShowResponseTypes = _configurationAuthentication.Discovery.ShowResponseTypes;
            identityServerOptions.DiscoveryOptions.ShowTokenEndpointAuthenticationMethods = _configurationAuthentication.Discovery.ShowTokenEndpointAuthenticationMethods;
            identityServerOptions.Endpoints = new EndpointOptions();
            // Every endpoint is enabled, whatever the settings say.
            identityServerOptions.Endpoints.EnableAccessTokenValidationEndpoint = true;
            identityServerOptions.Endpoints.EnableAuthorizeEndpoint = true;
            identityServerOptions.Endpoints.EnableCheckSessionEndpoint = true;
            identityServerOptions.Endpoints.EnableClientPermissionsEndpoint = true;
            identityServerOptions.Endpoints.EnableCspReportEndpoint = true;
            identityServerOptions.Endpoints.EnableDiscoveryEndpoint = true;
            identityServerOptions.Endpoints.EnableEndSessionEndpoint = true;
            identityServerOptions.Endpoints.EnableIdentityTokenValidationEndpoint = true;
            identityServerOptions.Endpoints.EnableIntrospectionEndpoint = true;
            identityServerOptions.Endpoints.EnableTokenEndpoint = true;
            identityServerOptions.Endpoints.EnableTokenRevocationEndpoint = true;
            identityServerOptions.Endpoints.EnableUserInfoEndpoint = true;
            identityServerOptions.InputLengthRestrictions = new InputLengthRestrictions();
            // Unlike the sections above, a missing InputLengthRestrictions is not written back.
            // The new object then keeps the library's own defaults.
            if (_configurationAuthentication.InputLengthRestrictions != null)
            {
                identityServerOptions.InputLengthRestrictions.AcrValues = _configurationAuthentication.InputLengthRestrictions.AcrValues;
                identityServerOptions.InputLengthRestrictions.IdentityProvider = _configurationAuthentication.InputLengthRestrictions.IdentityProvider;
                identityServerOptions.InputLengthRestrictions.Scope = _configurationAuthentication.InputLengthRestrictions.Scope;
                identityServerOptions.InputLengthRestrictions.ClientId = _configurationAuthentication.InputLengthRestrictions.ClientId;
                identityServerOptions.InputLengthRestrictions.Password = _configurationAuthentication.InputLengthRestrictions.Password;
                identityServerOptions.InputLengthRestrictions.LoginHint = _configurationAuthentication.InputLengthRestrictions.LoginHint;
                identityServerOptions.InputLengthRestrictions.CspReport = _configurationAuthentication.InputLengthRestrictions.CspReport;
                identityServerOptions.InputLengthRestrictions.GrantType = _configurationAuthentication.InputLengthRestrictions.GrantType;
                identityServerOptions.InputLengthRestrictions.Nonce = _configurationAuthentication.InputLengthRestrictions.Nonce;
                identityServerOptions.InputLengthRestrictions.ProofKey = _configurationAuthentication.InputLengthRestrictions.ProofKey;
                identityServerOptions.InputLengthRestrictions.RedirectUri = _configurationAuthentication.InputLengthRestrictions.RedirectUri;
                identityServerOptions.InputLengthRestrictions.UiLocale = _configurationAuthentication.InputLengthRestrictions.UiLocale;
            }
            // The certificate sections get no default object, so SigningCertificate and
            // SecondarySigningCertificate must both be present. Both certificates are looked up in
            // the local machine store.
            identityServerOptions.SigningCertificate = CertificateManager.Get(
                _configurationAuthentication.SigningCertificate.Name,
                _configurationAuthentication.SigningCertificate.Password,
                StoreLocation.LocalMachine);

            // Only the primary certificate triggers an expiry event. The secondary one is loaded
            // but not reported.
            if (identityServerOptions.SigningCertificate != null)
            {
                SendCertificateEvent(identityServerOptions.SigningCertificate);
            }

            identityServerOptions.SecondarySigningCertificate = CertificateManager.Get(
                _configurationAuthentication.SecondarySigningCertificate.Name,
                _configurationAuthentication.SecondarySigningCertificate.Password,
                StoreLocation.LocalMachine);

            // A second verbose-logging switch comes from the option bridge. It counts only when
            // the call reports no error and the result is exactly "1".
            JalririoResult result = PluginContainer.GetService<IOptionBridge>().GetLogVerbose();
            bool enableLogs = !result.IsError && result.Result == "1";

            // When either switch is on, the four logging flags are overwritten with
            // Logging.Verbose, replacing the values copied from the Logging section above. When
            // both are off, those copied values stand.
            if (_configurationAuthentication.Logging.Verbose | enableLogs)
            {
                identityServerOptions.LoggingOptions.EnableWebApiDiagnostics = _configurationAuthentication.Logging.Verbose;
                identityServerOptions.LoggingOptions.EnableHttpLogging = _configurationAuthentication.Logging.Verbose;
                identityServerOptions.LoggingOptions.EnableKatanaLogging = _configurationAuthentication.Logging.Verbose;
                identityServerOptions.LoggingOptions.WebApiDiagnosticsIsVerbose = _configurationAuthentication.Logging.Verbose;
            }

            return identityServerOptions;
        }

        /// <summary>
        /// Reports how long the certificate has left through the message bridge, at a severity
        /// chosen from the remaining whole days.
        /// </summary>
        private static void SendCertificateEvent(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return;
            }

            // TimeSpan.Days truncates toward zero. So 90.9 days left gives 90 and lands in the
            // warning branch, and anything from just under one day left to just under one day past
            // expiry gives 0 and counts as expired.
            int certificateExpirationDays = (certificate.NotAfter - DateTime.Now).Days;

            JalririoMessage jalririoMessage = new JalririoMessage
            {
                ServerName = Environment.MachineName,
                EventName = "UASCertificate"
            };

            // More than 90 days left is sent as a plain event.
            if (certificateExpirationDays > 90)
            {
                jalririoMessage.EventData = $"Your certificate will expire in {certificateExpirationDays} days.";

                PluginContainer.GetService<IMessageBridge>().SetEvent(jalririoMessage);
            }
            else if (certificateExpirationDays <= 90 && certificateExpirationDays > 0)
            {
                jalririoMessage.EventData = $"Your certificate will expire in {certificateExpirationDays} days. Please contact quickly NORVEDEX to provide you a new certificate.";

                // Between 1 and 90 days inclusive, the message goes out as a warning.
                PluginContainer.GetService<IMessageBridge>().SetWarning(jalririoMessage);
            }
            else if (certificateExpirationDays <= 0)
            {
                jalririoMessage.EventData = $"Your certificate has expired. Please contact NORVEDEX to provide you a new certificate.";

                // Zero or fewer days is sent as an error. Together the three branches cover every
                // integer value, so every certificate passed in produces exactly one message.
                PluginContainer.GetService<IMessageBridge>().SetError(jalririoMessage);
            }
        }

        /// <summary>
        /// Returns the shared settings object itself, including any sections that
        /// GetIdentityServerOptions has already filled in.
        /// </summary>
        public AuthenticationElement GetConfiguration()
        {
            return _configurationAuthentication;
        }
    }
}
