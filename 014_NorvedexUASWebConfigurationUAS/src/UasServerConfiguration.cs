/*
 * Models config.json as Json.NET writes and reads it. RootObject holds the web services section
 * and the authentication server's section, and each nested class becomes a JSON object named after
 * the property that holds it. Property names are the JSON keys unless a JsonProperty renames them,
 * so renaming a property changes the file the server reads. The sign-in server reads the
 * Authentication section into AuthenticationElement, where Client, Provider and Scope are
 * dictionaries. The property names of Client, Provider and Scope here therefore become those
 * dictionary keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.UAS
{
    /// <summary>
    /// The authentication server's configuration file (config.json): the web services section and
    /// the authentication section. UasPublisher writes it; ImportProcess reads its Authentication
    /// section back from the server's log. Where the server's readers spell a key otherwise, the
    /// JSON name is theirs.
    /// </summary>
    public class RootObject
    {
        /// <summary>
        /// The sign-in server's UasConfiguration maps only the root Authentication key, so nothing
        /// under WebServices reaches it.
        /// </summary>
        public WebServices WebServices { get; set; }
        /// <summary>
        /// Typed as Authentication2 because the key Authentication appears three times: here,
        /// inside WebServices (Authentication) and inside this section (Authentication3).
        /// </summary>
        public Authentication2 Authentication { get; set; }
    }

    public class WebServices
    {
        public Swagger Swagger { get; set; }
        public Cache Cache { get; set; }
        public Serializer Serializer { get; set; }
        public Logger Logger { get; set; }
        public Performance Performance { get; set; }
        public Authentication Authentication { get; set; }
    }

    public class Swagger
    {
        public bool IsEnabled { get; set; }
        public string Version { get; set; }
    }

    public class Cache
    {
        public string Type { get; set; }
    }

    public class Serializer
    {
        public string ContractResolver { get; set; }
        public int DateTimeZoneHandling { get; set; }
        public int Formatting { get; set; }
    }

    public class Logger
    {
        public int Level { get; set; }
        public string Type { get; set; }
    }

    public class Performance
    {
        public int Level { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// The web services' access to the authentication server.
    /// </summary>
    public class Authentication
    {
        public string AllowedAnonymousUrl { get; set; }
        public string AuthenticationServerUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    /// <summary>
    /// The authentication server's own section. Endpoint, Logging, Event, Csp, Cookie, Discovery and
    /// InputLengthRestrictions are written empty, so the server keeps its defaults.
    /// </summary>
    public class Authentication2
    {
        /// <summary>
        /// The server reads this as a dictionary of UasClient keyed by property name, so Jalririo,
        /// Dtpx and the others become client keys.
        /// </summary>
        public Client Client { get; set; }
        /// <summary>
        /// The server reads this as a dictionary from provider key to a bag of raw values, so each
        /// provider's member names and types pass through unchanged.
        /// </summary>
        public Provider Provider { get; set; }
        /// <summary>
        /// Only InvalidSignInRedirectUrl is written here, so every other UasAuthentication option
        /// keeps its initializer, e.g. SignInMessageThreshold = 3.
        /// </summary>
        public Authentication3 Authentication { get; set; }
        public Scope Scope { get; set; }
        /// <summary>
        /// Endpoint has no member in AuthenticationElement, and Json.NET skips unknown keys by
        /// default, so its {} is not read there.
        /// </summary>
        public Endpoint Endpoint { get; set; }
        public Logging Logging { get; set; }
        public Event Event { get; set; }
        public Csp Csp { get; set; }
        public Cookie Cookie { get; set; }
        public Discovery Discovery { get; set; }
        public InputLengthRestrictions InputLengthRestrictions { get; set; }

        /// <summary>
        /// Written and read in the server's shape: {"Url": {"1": ...}, "Client": {"1": ...}}.
        /// </summary>
        [JsonConverter(typeof(CorsListConverter))]
        public List<Cors> Cors { get; set; }

        public string SiteName { get; set; }
        public bool RequireSsl { get; set; }
        /// <summary>
        /// Name and Password line up with the members of the same names in the server's
        /// UasCertificate.
        /// </summary>
        public SigningCertificate SigningCertificate { get; set; }
        public string DataComponentType { get; set; }
        public string DataComponentParameters { get; set; }
        public string PublicOrigin { get; set; }
        /// <summary>
        /// SecurityKey and SspUrl have no member in the server's AuthenticationElement, so that
        /// reader skips them.
        /// </summary>
        public string SecurityKey { get; set; }
        public string SspUrl { get; set; }
    }

    /// <summary>
    /// Json.NET writes each of these as {}. A reader fills that with its section type's
    /// initializers, e.g. UasDiscovery with all ten switches true.
    /// </summary>
    public class Endpoint { }
    public class Logging { }
    public class Event { }
    public class Csp { }
    public class Cookie { }
    public class Discovery { }
    public class InputLengthRestrictions { }

    public class Authentication3
    {
        public string InvalidSignInRedirectUrl { get; set; }
    }

    public class Cors
    {
        public string Client { get; set; }
        public string Url { get; set; }
    }

    public class SigningCertificate
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The fixed clients, by key. Enabled comes first in each, as the INI output stops a section at
    /// a false Enabled.
    /// </summary>
    public class Client
    {
        public Jalririo Jalririo { get; set; }
        public Dtpx Dtpx { get; set; }
        public JalririoMobile JalririoMobile { get; set; }
        public JalririoApi JalririoApi { get; set; }
        public JalririoWindows JalririoWindows { get; set; }
    }

    /// <summary>
    /// Flow is a number that the server reads into the framework's Flows enum by value. Scopes is a
    /// ';'-separated list, as UasClient reads it.
    /// </summary>
    public class Jalririo
    {
        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientSecret { get; set; }
        public int Flow { get; set; }
        public string Scopes { get; set; }
    }

    /// <summary>
    /// No Enabled is written for this client, so the server's UasClient keeps its default of true.
    /// </summary>
    public class Dtpx
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientSecret { get; set; }
        public int Flow { get; set; }
        public string Scopes { get; set; }
        public string RedirectUris { get; set; }
        public string AllowedRedirectUris { get; set; }
        public string PostLogoutRedirectUris { get; set; }
        public string AllowedCorsOrigins { get; set; }
    }

    public class JalririoMobile
    {
        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientSecret { get; set; }
        public int Flow { get; set; }
        public string Scopes { get; set; }
        public string RedirectUris { get; set; }
    }

    public class JalririoApi
    {
        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientSecret { get; set; }
        public int Flow { get; set; }
        public string Scopes { get; set; }
        public string AllowedCorsOrigins { get; set; }
    }

    public class JalririoWindows
    {
        /// <summary>
        /// Renamed so the key is Enabled, the name UasClient reads. A key named Enable would be
        /// skipped, and the client would stay at its default of true.
        /// </summary>
        [JsonProperty("Enabled")]
        public bool Enable { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientSecret { get; set; }
        public int Flow { get; set; }
        public string AllowedCorsOrigins { get; set; }
    }

    /// <summary>
    /// The identity providers, by the key each provider plug-in is matched with.
    /// </summary>
    public class Provider
    {
        public Saml2 Saml2 { get; set; }
        public Cas Cas { get; set; }
        public Jalririo2 Jalririo { get; set; }
        public WsFederation WsFederation { get; set; }
        /// <summary>
        /// One settings shape serves three providers; only the property name, which is the key,
        /// tells them apart.
        /// </summary>
        public OpenIdSetting Microsoft { get; set; }
        public OpenIdSetting Salesforce { get; set; }
        public OpenIdSetting Google { get; set; }
        public Windows Windows { get; set; }
    }

    public class Saml2
    {
        public bool Enabled { get; set; }
        public string Caption { get; set; }
        public string AuthenticateRequestSigningBehavior { get; set; }
        public int AllowUnsolicitedAuthnResponse { get; set; }
        public string MetadataCacheDuration { get; set; }
        public string ValidDuration { get; set; }
        public string ReturnUrl { get; set; }
        public ContactPerson ContactPerson { get; set; }
        /// <summary>
        /// There is no JsonProperty here, so the key is written exactly as MetadaLocation.
        /// MetadaAddress below, by contrast, is renamed.
        /// </summary>
        public string MetadaLocation { get; set; }
        public string EntityId { get; set; }
        public Organization Organization { get; set; }
        public string CertificateName { get; set; }
        public string CertificatePassword { get; set; }
        public string SignOnUrl { get; set; }

        /// <summary>
        /// The JSON key is WantAssertionSigned, singular, whatever this property is called.
        /// </summary>
        [JsonProperty("WantAssertionSigned")]
        public bool WantAssertionsSigned { get; set; }
    }

    public class ContactPerson
    {
        public string Type { get; set; }
        public string Email { get; set; }
    }

    public class Organization
    {
        public string Language { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }

    public class Cas
    {
        public bool Enabled { get; set; }
        public string Caption { get; set; }
        public string ServerUrlBase { get; set; }
        public string CallbackPath { get; set; }
        public string AuthenticationType { get; set; }
    }

    public class Jalririo2
    {
        public bool Enabled { get; set; }
    }

    public class WsFederation
    {
        public bool Enabled { get; set; }
        public string Caption { get; set; }
        public string Wtrealm { get; set; }

        /// <summary>
        /// Renamed so the file carries MetadataAddress rather than this property's spelling.
        /// </summary>
        [JsonProperty("MetadataAddress")]
        public string MetadaAddress { get; set; }

        public string AuthenticationType { get; set; }
        public string CallbackPath { get; set; }
    }

    public class OpenIdSetting
    {
        public bool Enabled { get; set; }
        public string Caption { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string CallbackPath { get; set; }
    }

    /// <summary>
    /// This Windows is a Provider entry, a different type from the JalririoWindows client above.
    /// </summary>
    public class Windows
    {
        public bool Enabled { get; set; }
        public string Caption { get; set; }
        public string ServerUrl { get; set; }
    }

    /// <summary>
    /// Each property becomes one entry of the server's Scope dictionary, keyed Write, Read,
    /// OfflineAccess, OpenId or Profile.
    /// </summary>
    public class Scope
    {
        public Write Write { get; set; }
        public Read Read { get; set; }
        public OfflineAccess OfflineAccess { get; set; }
        public OpenId OpenId { get; set; }
        public Profile Profile { get; set; }
    }

    /// <summary>
    /// Has the same three members as Read, OfflineAccess, OpenId and Profile; each is written as an
    /// object under its own key in Scope.
    /// </summary>
    public class Write
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
    }

    public class Read
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
    }

    public class OfflineAccess
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
    }

    public class OpenId
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
    }

    public class Profile
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
    }
}
