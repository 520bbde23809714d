// Stand-in for IdentityServer3's configuration (IdentityServer3.Core.Configuration): the server's options
// and the service factory in which a host registers its stores, user service and other services.
// Defaults are the framework's.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using IdentityServer3.Core.Services;
using Owin;

namespace IdentityServer3.Core.Configuration
{
    public class IdentityServerOptions
    {
        public IdentityServerOptions()
        {
            SiteName = "IdentityServer3";
            RequireSsl = true;
            EnableWelcomePage = true;
            Endpoints = new EndpointOptions();
            AuthenticationOptions = new AuthenticationOptions();
            CspOptions = new CspOptions();
            LoggingOptions = new LoggingOptions();
            EventsOptions = new EventsOptions();
            DiscoveryOptions = new DiscoveryOptions();
            InputLengthRestrictions = new InputLengthRestrictions();
        }

        public string SiteName { get; set; }
        public string PublicOrigin { get; set; }
        public bool RequireSsl { get; set; }
        public bool EnableWelcomePage { get; set; }
        public X509Certificate2 SigningCertificate { get; set; }
        public X509Certificate2 SecondarySigningCertificate { get; set; }
        public IdentityServerServiceFactory Factory { get; set; }
        public EndpointOptions Endpoints { get; set; }
        public AuthenticationOptions AuthenticationOptions { get; set; }
        public CspOptions CspOptions { get; set; }
        public LoggingOptions LoggingOptions { get; set; }
        public EventsOptions EventsOptions { get; set; }
        public DiscoveryOptions DiscoveryOptions { get; set; }
        public InputLengthRestrictions InputLengthRestrictions { get; set; }
    }

    public class LoggingOptions
    {
        public bool EnableWebApiDiagnostics { get; set; }
        public bool WebApiDiagnosticsIsVerbose { get; set; }
        public bool EnableHttpLogging { get; set; }
        public bool EnableKatanaLogging { get; set; }
    }

    public class EventsOptions
    {
        public bool RaiseSuccessEvents { get; set; }
        public bool RaiseFailureEvents { get; set; }
        public bool RaiseErrorEvents { get; set; }
        public bool RaiseInformationEvents { get; set; }
    }

    public class AuthenticationOptions
    {
        public AuthenticationOptions()
        {
            EnableLocalLogin = true;
            EnableLoginHint = true;
            EnableSignOutPrompt = true;
            CookieOptions = new CookieOptions();
            SignInMessageThreshold = Constants.SignInMessageThreshold;
        }

        public bool EnableLocalLogin { get; set; }
        public bool EnableLoginHint { get; set; }
        public CookieOptions CookieOptions { get; set; }
        public bool EnableSignOutPrompt { get; set; }
        public bool EnablePostSignOutAutoRedirect { get; set; }
        public int PostSignOutAutoRedirectDelay { get; set; }
        public bool RequireAuthenticatedUserForSignOutMessage { get; set; }
        public bool RememberLastUsername { get; set; }
        public bool RequireSignOutPrompt { get; set; }
        public bool EnableAutoCallbackForFederatedSignout { get; set; }

        /// <summary>Called with the app builder and the sign-in type to add the external providers' middleware.</summary>
        public Action<IAppBuilder, string> IdentityProviders { get; set; }

        public int SignInMessageThreshold { get; set; }
        public string InvalidSignInRedirectUrl { get; set; }
    }

    public class CookieOptions
    {
        public CookieOptions()
        {
            Prefix = "";
            ExpireTimeSpan = TimeSpan.FromHours(10);
            AllowRememberMe = true;
            RememberMeDuration = TimeSpan.FromDays(30);
        }

        public string Prefix { get; set; }
        public TimeSpan ExpireTimeSpan { get; set; }
        public bool IsPersistent { get; set; }
        public bool SlidingExpiration { get; set; }
        public string Path { get; set; }
        public bool AllowRememberMe { get; set; }
        public TimeSpan RememberMeDuration { get; set; }
    }

    public class CspOptions
    {
        public CspOptions()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }
        public string ScriptSrc { get; set; }
        public string StyleSrc { get; set; }
        public string FontSrc { get; set; }
        public string ConnectSrc { get; set; }
        public string ImgSrc { get; set; }
        public string FrameSrc { get; set; }
    }

    public class DiscoveryOptions
    {
        public DiscoveryOptions()
        {
            ShowEndpoints = true;
            ShowKeySet = true;
            ShowIdentityScopes = true;
            ShowResourceScopes = true;
            ShowClaims = true;
            ShowResponseTypes = true;
            ShowResponseModes = true;
            ShowGrantTypes = true;
            ShowCustomGrantTypes = true;
            ShowTokenEndpointAuthenticationMethods = true;
        }

        public bool ShowEndpoints { get; set; }
        public bool ShowKeySet { get; set; }
        public bool ShowIdentityScopes { get; set; }
        public bool ShowResourceScopes { get; set; }
        public bool ShowClaims { get; set; }
        public bool ShowResponseTypes { get; set; }
        public bool ShowResponseModes { get; set; }
        public bool ShowGrantTypes { get; set; }
        public bool ShowCustomGrantTypes { get; set; }
        public bool ShowTokenEndpointAuthenticationMethods { get; set; }
    }

    public class EndpointOptions
    {
        public EndpointOptions()
        {
            EnableAuthorizeEndpoint = true;
            EnableTokenEndpoint = true;
            EnableUserInfoEndpoint = true;
            EnableDiscoveryEndpoint = true;
            EnableEndSessionEndpoint = true;
            EnableClientPermissionsEndpoint = true;
            EnableCspReportEndpoint = true;
            EnableCheckSessionEndpoint = true;
            EnableAccessTokenValidationEndpoint = true;
            EnableIdentityTokenValidationEndpoint = true;
            EnableTokenRevocationEndpoint = true;
            EnableIntrospectionEndpoint = true;
        }

        public bool EnableAuthorizeEndpoint { get; set; }
        public bool EnableTokenEndpoint { get; set; }
        public bool EnableUserInfoEndpoint { get; set; }
        public bool EnableDiscoveryEndpoint { get; set; }
        public bool EnableEndSessionEndpoint { get; set; }
        public bool EnableClientPermissionsEndpoint { get; set; }
        public bool EnableCspReportEndpoint { get; set; }
        public bool EnableCheckSessionEndpoint { get; set; }
        public bool EnableAccessTokenValidationEndpoint { get; set; }
        public bool EnableIdentityTokenValidationEndpoint { get; set; }
        public bool EnableTokenRevocationEndpoint { get; set; }
        public bool EnableIntrospectionEndpoint { get; set; }
    }

    /// <summary>Longest accepted length of each request input.</summary>
    public class InputLengthRestrictions
    {
        public InputLengthRestrictions()
        {
            ClientId = 100;
            Scope = 300;
            RedirectUri = 400;
            Nonce = 300;
            UiLocale = 100;
            LoginHint = 100;
            AcrValues = 300;
            GrantType = 100;
            UserName = 100;
            Password = 100;
            CspReport = 2000;
            IdentityProvider = 100;
            ProofKey = 2048;
        }

        public int ClientId { get; set; }
        public int Scope { get; set; }
        public int RedirectUri { get; set; }
        public int Nonce { get; set; }
        public int UiLocale { get; set; }
        public int LoginHint { get; set; }
        public int AcrValues { get; set; }
        public int GrantType { get; set; }
        public int UserName { get; set; }
        public int Password { get; set; }
        public int CspReport { get; set; }
        public int IdentityProvider { get; set; }
        public int ProofKey { get; set; }
    }

    public enum RegistrationMode
    {
        InstancePerHttpRequest = 0,
        InstancePerUse = 1,
        Singleton = 2
    }

    /// <summary>
    /// How a service is had: a type to create (its constructor's parameters resolved from the other
    /// registrations), a factory given the resolver, or one instance.
    /// </summary>
    public abstract class Registration
    {
        protected Registration()
        {
            Mode = RegistrationMode.InstancePerUse;
            AdditionalRegistrations = new HashSet<Registration>();
        }

        public RegistrationMode Mode { get; set; }
        public abstract Type DependencyType { get; }
        public string Name { get; protected set; }
        public object Instance { get; protected set; }
        public Type Type { get; protected set; }
        public Func<IDependencyResolver, object> Factory { get; protected set; }
        public ICollection<Registration> AdditionalRegistrations { get; set; }
    }

    public class Registration<T> : Registration
        where T : class
    {
        public override Type DependencyType => typeof(T);

        public Registration(string name = null)
        {
            Type = typeof(T);
            Name = name;
        }

        public Registration(Type type, string name = null)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            Name = name;
        }

        public Registration(Func<IDependencyResolver, T> factory, string name = null)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            Factory = factory;
            Name = name;
        }

        public Registration(T singleton, string name = null)
        {
            Instance = singleton ?? throw new ArgumentNullException("instance");
            Name = name;
            Mode = RegistrationMode.Singleton;
        }
    }

    public class Registration<T, TImpl> : Registration<T>
        where T : class
        where TImpl : T
    {
        public Registration(string name = null)
            : base(typeof(TImpl), name)
        {
        }
    }

    /// <summary>The services the server is to use, as registrations, plus any further dependencies they need.</summary>
    public class IdentityServerServiceFactory
    {
        private readonly List<Registration> _registrations = new List<Registration>();

        public IEnumerable<Registration> Registrations => _registrations;

        public void Register<T>(Registration<T> registration)
            where T : class
        {
            _registrations.Add(registration);
        }

        /// <summary>
        /// In this stub the service properties start null and nothing checks them, whereas
        /// IdentityServer3 checks at startup that a user service, client store and scope store are
        /// registered.
        /// </summary>
        public Registration<IUserService> UserService { get; set; }
        public Registration<IScopeStore> ScopeStore { get; set; }
        public Registration<IClientStore> ClientStore { get; set; }
        public Registration<IAuthorizationCodeStore> AuthorizationCodeStore { get; set; }
        public Registration<ITokenHandleStore> TokenHandleStore { get; set; }
        public Registration<IConsentStore> ConsentStore { get; set; }
        public Registration<IRefreshTokenStore> RefreshTokenStore { get; set; }
        public Registration<IViewService> ViewService { get; set; }
        public Registration<IEventService> EventService { get; set; }
        public Registration<ICorsPolicyService> CorsPolicyService { get; set; }
    }
}
