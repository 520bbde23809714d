// Stand-in for Sustainsys.Saml2 1.x and Sustainsys.Saml2.Owin: the service provider's options, the identity
// providers it trusts, the notifications and the OWIN middleware. The identity providers (SAML2 sign-in
// services) can't be had, so the middleware is plain, as the other authentication middleware of the OWIN
// stand-in: it registers its authentication type and caption in the pipeline, and a challenge to it, or a
// request to its assertion consumer path (ModulePath/Acs), is answered with 401 naming them. No metadata is
// loaded from anywhere.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Configuration;
using System.IdentityModel.Metadata;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Infrastructure;
using Sustainsys.Saml2.Configuration;
using Sustainsys.Saml2.Metadata;
using Sustainsys.Saml2.Owin;
using Sustainsys.Saml2.Saml2P;
using Sustainsys.Saml2.WebSso;

namespace Sustainsys.Saml2
{
    public static class Options
    {
        /// <summary>
        /// In this stub the call only sets this flag, which nothing here reads; in Sustainsys.Saml2
        /// it registers the RSA-SHA256 signature description with CryptoConfig so that signed XML
        /// can use it.
        /// </summary>
        public static bool Sha256XmlSignaturesEnabled { get; private set; }

        /// <summary>Makes SHA-256 the XML signature algorithm for the whole process.</summary>
        public static void GlobalEnableSha256XmlSignatures() => Sha256XmlSignaturesEnabled = true;
    }

    public class IdentityProvider
    {
        public IdentityProvider(EntityId entityId, SPOptions spOptions)
        {
            EntityId = entityId;
            SPOptions = spOptions;
        }

        public EntityId EntityId { get; }
        public SPOptions SPOptions { get; }
        public string MetadataLocation { get; set; }
        public bool LoadMetadata { get; set; }
        public bool AllowUnsolicitedAuthnResponse { get; set; }
        public Saml2BindingType Binding { get; set; }
        public ConfiguredAndLoadedSigningKeysCollection SigningKeys { get; } = new ConfiguredAndLoadedSigningKeysCollection();
    }

    /// <summary>The keys an identity provider's signatures are checked with: the configured ones (and, really, its metadata's).</summary>
    public class ConfiguredAndLoadedSigningKeysCollection
    {
        private readonly List<X509Certificate2> _configured = new List<X509Certificate2>();

        public void AddConfiguredKey(X509Certificate2 certificate) => _configured.Add(certificate ?? throw new ArgumentNullException(nameof(certificate)));

        public IEnumerable<X509Certificate2> ConfiguredKeys => _configured;
    }
}

namespace Sustainsys.Saml2.Configuration
{
    public enum SigningBehavior
    {
        IfIdpWantAuthnRequestsSigned,
        Always,
        Never,
    }

    [Flags]
    public enum CertificateUse
    {
        Signing = 1,
        Encryption = 2,
        Both = Signing | Encryption,
    }

    public enum CertificateStatus
    {
        Current,
        Future,
    }

    public class ServiceCertificate
    {
        public X509Certificate2 Certificate { get; set; }
        public CertificateUse Use { get; set; } = CertificateUse.Both;
        public CertificateStatus Status { get; set; } = CertificateStatus.Current;
    }

    public class SPOptions
    {
        public string ModulePath { get; set; } = "/Saml2";
        public SigningBehavior AuthenticateRequestSigningBehavior { get; set; }
        public EntityId EntityId { get; set; }
        public TimeSpan MetadataCacheDuration { get; set; } = TimeSpan.FromHours(1);
        public TimeSpan? MetadataValidDuration { get; set; }
        public Uri ReturnUrl { get; set; }
        public bool WantAssertionsSigned { get; set; }
        public Uri PublicOrigin { get; set; }
        public ICollection<ContactPerson> Contacts { get; } = new Collection<ContactPerson>();
        public Organization Organization { get; set; }
        public ICollection<ServiceCertificate> ServiceCertificates { get; } = new Collection<ServiceCertificate>();
        public IdentityConfiguration SystemIdentityModelIdentityConfiguration { get; } = new IdentityConfiguration();
    }

    public class Saml2Notifications
    {
        public Action<CommandResult, IDictionary<string, string>> SignInCommandResultCreated { get; set; } = (result, data) => { };
        public Action<CommandResult, Saml2Response> AcsCommandResultCreated { get; set; } = (result, response) => { };
        public Action<Saml2AuthenticationRequest, IdentityProvider, IDictionary<string, string>> AuthenticationRequestCreated { get; set; } = (request, provider, data) => { };
        public Action<UnbindResult> MessageUnbound { get; set; } = result => { };
        public Action<CommandResult> LogoutCommandResultCreated { get; set; } = result => { };
        public Action<CommandResult> MetadataCommandResultCreated { get; set; } = result => { };
        public Action<ExtendedEntityDescriptor, Saml2Urls> MetadataCreated { get; set; } = (descriptor, urls) => { };
    }

    public class IdentityProviderDictionary
    {
        private readonly Dictionary<string, IdentityProvider> _providers = new Dictionary<string, IdentityProvider>(StringComparer.Ordinal);

        /// <summary>Keyed by entity id: a second provider of the same entity id is refused.</summary>
        public void Add(IdentityProvider provider) => _providers.Add(provider.EntityId.Id, provider);

        public IdentityProvider this[EntityId entityId] => _providers[entityId.Id];
    }
}

namespace Sustainsys.Saml2.Metadata
{
    public class ExtendedEntityDescriptor
    {
        public EntityId EntityId { get; set; }
        public DateTime? ValidUntil { get; set; }
    }
}

namespace Sustainsys.Saml2.Saml2P
{
    public class Saml2AuthenticationRequest
    {
        public Uri AssertionConsumerServiceUrl { get; set; }
        public Uri DestinationUrl { get; set; }
    }

    public class Saml2Response
    {
        public EntityId Issuer { get; set; }
    }
}

namespace Sustainsys.Saml2.WebSso
{
    public enum Saml2BindingType
    {
        HttpRedirect = 1,
        HttpPost = 2,
        Artifact = 3,
    }

    public class CommandResult
    {
        public string Content { get; set; }
    }

    public class UnbindResult
    {
        public string RelayState { get; set; }
    }

    public class Saml2Urls
    {
        public Uri AssertionConsumerServiceUrl { get; set; }
        public Uri SignInUrl { get; set; }
    }
}

namespace Sustainsys.Saml2.Owin
{
    public class Saml2AuthenticationOptions : AuthenticationOptions
    {
        /// <summary>loadConfiguration: whether the options come from the application's config file (never, here).</summary>
        public Saml2AuthenticationOptions(bool loadConfiguration) : base("Saml2")
        {
            if (loadConfiguration)
                throw new NotSupportedException("No sustainsys.saml2 configuration section is read: give the options in code.");
            Caption = "SAML2";
        }

        public SPOptions SPOptions { get; set; }
        public string SignInAsAuthenticationType { get; set; }
        public IdentityProviderDictionary IdentityProviders { get; } = new IdentityProviderDictionary();
        public Saml2Notifications Notifications { get; set; } = new Saml2Notifications();
    }
}

namespace Owin
{
    public static class Saml2AuthenticationExtensions
    {
        public static IAppBuilder UseSaml2Authentication(this IAppBuilder app, Saml2AuthenticationOptions options)
        {
            if (string.IsNullOrEmpty(options.SignInAsAuthenticationType))
                options.SignInAsAuthenticationType = app.GetDefaultSignInAsAuthenticationType();
            return PlainAuthentication.UsePlain(app, options, options.SPOptions.ModulePath + "/Acs");
        }
    }
}
