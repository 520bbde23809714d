/*
 * Declares the option groups read from the Authentication section of config.json, each held by one
 * member of AuthenticationElement. Json.NET leaves a property at its initializer when its key is
 * missing. The empty objects the configuration site publishes therefore produce exactly these
 * values, and members with no initializer are false or 0.
 */
namespace Norvedex.UAS.DataComponent.Configuration
{
    // The server's option sections; each default is the framework's.

    public class UasLogging
    {
        public bool EnableWebApiDiagnostics { get; set; }
        public bool WebApiDiagnosticsIsVerbose { get; set; }
        public bool EnableHttpLogging { get; set; }
        public bool EnableKatanaLogging { get; set; }

        /// <summary>Turns the four switches above on together.</summary>
        public bool Verbose { get; set; }
    }

    public class UasEvent
    {
        /// <summary>
        /// An empty Event section leaves all four false, so no success, failure, error or
        /// information events are raised.
        /// </summary>
        public bool RaiseSuccessEvents { get; set; }
        public bool RaiseFailureEvents { get; set; }
        public bool RaiseErrorEvents { get; set; }
        public bool RaiseInformationEvents { get; set; }
    }

    public class UasAuthentication
    {
        /// <summary>
        /// The configuration site publishes only InvalidSignInRedirectUrl for this group, so the
        /// other ten members keep these values.
        /// </summary>
        public bool EnableLocalLogin { get; set; } = true;
        public bool EnableSignOutPrompt { get; set; } = true;
        public bool EnableLoginHint { get; set; } = true;
        public bool RememberLastUsername { get; set; }
        public bool RequireSignOutPrompt { get; set; }
        public int SignInMessageThreshold { get; set; } = 3;
        public bool EnablePostSignOutAutoRedirect { get; set; }
        public bool EnableAutoCallbackForFederatedSignout { get; set; }
        /// <summary>
        /// The delay is 0 seconds, so when the automatic redirect is turned on it follows sign-out
        /// at once.
        /// </summary>
        public int PostSignOutAutoRedirectDelay { get; set; }
        public bool RequireAuthenticatedUserForSignOutMessage { get; set; }
        public string InvalidSignInRedirectUrl { get; set; }
    }

    public class UasCookie
    {
        public bool SlidingExpiration { get; set; }
    }

    public class UasCsp
    {
        public string ScriptSrc { get; set; }
        public string StyleSrc { get; set; }
        public string FontSrc { get; set; }
        public string ConnectSrc { get; set; }
        public string ImgSrc { get; set; }
        public string FrameSrc { get; set; }
    }

    public class UasDiscovery
    {
        /// <summary>
        /// All ten switches start true, so the discovery document lists everything until the file
        /// sets one to false.
        /// </summary>
        public bool ShowEndpoints { get; set; } = true;
        public bool ShowKeySet { get; set; } = true;
        public bool ShowIdentityScopes { get; set; } = true;
        public bool ShowResourceScopes { get; set; } = true;
        public bool ShowClaims { get; set; } = true;
        public bool ShowResponseTypes { get; set; } = true;
        public bool ShowResponseModes { get; set; } = true;
        public bool ShowGrantTypes { get; set; } = true;
        public bool ShowCustomGrantTypes { get; set; } = true;
        public bool ShowTokenEndpointAuthenticationMethods { get; set; } = true;
    }

    /// <summary>Longest accepted length of each request input.</summary>
    public class UasInputLengthRestrictions
    {
        /// <summary>
        /// Limits are in characters: a ClientId of 101 characters is over its limit of 100, while a
        /// proof key may reach 2048.
        /// </summary>
        public int ClientId { get; set; } = 100;
        public int Scope { get; set; } = 300;
        public int RedirectUri { get; set; } = 400;
        public int Nonce { get; set; } = 300;
        public int UiLocale { get; set; } = 100;
        public int LoginHint { get; set; } = 100;
        public int AcrValues { get; set; } = 300;
        public int GrantType { get; set; } = 100;
        public int Password { get; set; } = 100;
        public int CspReport { get; set; } = 2000;
        public int IdentityProvider { get; set; } = 100;
        public int ProofKey { get; set; } = 2048;
    }
}
