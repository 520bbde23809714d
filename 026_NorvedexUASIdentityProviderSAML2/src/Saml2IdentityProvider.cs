/*
 * Registers SAML2 sign-in in an OWIN pipeline as a plugin. Configure reads the JSON Parameters,
 * returns early if the provider is disabled, and builds Sustainsys.Saml2 service provider and
 * identity provider options from the settings plus the UAS configuration. When a certificate name
 * is given, it loads the certificate and may rebuild the audience restriction. Last, it attaches
 * logging handlers to the library notifications and registers the middleware. Every handler reads
 * the service provider stored by Configure, so Configure must run before any SAML2 request is
 * handled.
 */
using System;
using System.Globalization;
using System.IdentityModel.Metadata;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Norvedex.UAS.DataComponent.Configuration;
using Norvedex.UAS.Extensions.Core;
using Norvedex.UAS.Extensions.Core.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using Newtonsoft.Json;
using Owin;
using Sustainsys.Saml2;
using Sustainsys.Saml2.Configuration;
using Sustainsys.Saml2.Metadata;
using Sustainsys.Saml2.Owin;
using Sustainsys.Saml2.Saml2P;
using Sustainsys.Saml2.WebSso;
using ConfigurationElement = Norvedex.WebServiceFactory.Models.ConfigurationElement;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;

namespace Norvedex.UAS.IdentityProvider.SAML2
{
    /// <summary>
    /// Both the identity provider and the plugin contract. EnvironmentName, Parameters and
    /// Namespace must be set before Configure runs.
    /// </summary>
    public class Saml2IdentityProvider : Extensions.Core.IIdentityProvider, IPlugin
    {
        /// <summary>
        /// Set at the start of Configure and read by every notification handler for logging.
        /// </summary>
        private IServiceProvider _serviceProvider;
        #region Implementation of IPlugin

        public string EnvironmentName { get; set; }
        public string Parameters { get; set; }
        public string Namespace { get; set; }

        /// <summary>
        /// signInAsType becomes the sign-in authentication type. Each call appends another SAML2
        /// middleware to appBuilder.
        /// </summary>
        public void Configure(IAppBuilder appBuilder, string signInAsType)
        {
            // Assigned before the Enabled check, so it is set even when registration is skipped.
            _serviceProvider = PluginContainer.GetService<IServiceProvider>();
            var configuration = PluginContainer.GetService<ConfigurationElement>().WebServicesElement;
            // Parameters must hold the JSON of a Saml2IdentityConfiguration.
            var loginConfiguration = JsonConvert.DeserializeObject<Saml2IdentityConfiguration>(Parameters);
            // When disabled, nothing is added to the pipeline.
            if (!loginConfiguration.Enabled)
            {
                return;
            }

            var authenticationServerUrl = configuration.AuthenticationInformation.AuthenticationServerUrl;

            // The false argument makes Sustainsys skip reading options from the application
            // configuration file, so every option comes from the code here. The service provider's
            // own entity ID is the authentication server URL, or an empty ID when that URL is
            // null.
            var saml2Options = new Saml2AuthenticationOptions(false)
            {
                SPOptions = new SPOptions
                {
                    ModulePath = "/AuthServices",
                    AuthenticateRequestSigningBehavior = ParseAuthenticateRequestSigningBehavior(loginConfiguration.AuthenticateRequestSigningBehavior),
                    EntityId = new EntityId(authenticationServerUrl ?? ""),
                    MetadataCacheDuration = loginConfiguration.MetadataCacheDuration,
                    MetadataValidDuration = loginConfiguration.ValidDuration,
                    ReturnUrl = loginConfiguration.ReturnUrl,
                    WantAssertionsSigned = loginConfiguration.WantAssertionSigned
                },
                SignInAsAuthenticationType = signInAsType,
            };
            // Read before PublicOrigin is overwritten. LoadMetadata below depends only on whether
            // this is null.
            var idpMetadataUrl = loginConfiguration.MetadaLocation;
            var authenticationConfigurationRow = UasConfigurationService.Instance.GetConfiguration();
            // Replaces the JSON value. The null-conditional yields null when no configuration row
            // is returned, and the PublicOrigin steps below are then skipped.
            loginConfiguration.PublicOrigin = authenticationConfigurationRow?.PublicOrigin;

            if (!string.IsNullOrEmpty(loginConfiguration.PublicOrigin))
            {
                // "/UAS" is appended to the origin exactly as stored, without trimming a trailing
                // slash.
                saml2Options.SPOptions.PublicOrigin = new Uri(loginConfiguration.PublicOrigin + "/UAS");
            }

            var serviceProviderContact = new System.IdentityModel.Metadata.ContactPerson();
            serviceProviderContact.EmailAddresses.Add(loginConfiguration.ContactPerson.Email);
            // Only the exact text "Administrative" gives an administrative contact; anything else,
            // null included, gives Billing.
            serviceProviderContact.Type = loginConfiguration.ContactPerson.Type == "Administrative"
                ? ContactType.Administrative
                : ContactType.Billing;

            saml2Options.SPOptions.Contacts.Add(serviceProviderContact);
            // Always created, even if it ends up with no names, display names or URLs.
            saml2Options.SPOptions.Organization = new Organization();

            // Each organization entry is added only when its own text is set, and each one builds
            // a CultureInfo from Language.
            if (!string.IsNullOrEmpty(loginConfiguration.Organization?.Name))
            {
                saml2Options.SPOptions.Organization.Names.Add(new LocalizedName(loginConfiguration.Organization.Name, new CultureInfo(loginConfiguration.Organization.Language)));
            }

            if (!string.IsNullOrEmpty(loginConfiguration.Organization?.DisplayName))
            {
                saml2Options.SPOptions.Organization.DisplayNames.Add(new LocalizedName(loginConfiguration.Organization.DisplayName, new CultureInfo(loginConfiguration.Organization.Language)));
            }

            if (!string.IsNullOrEmpty(loginConfiguration.Organization?.Url))
            {
                saml2Options.SPOptions.Organization.Urls.Add(new LocalizedUri(new Uri(loginConfiguration.Organization.Url), new CultureInfo(loginConfiguration.Organization.Language)));
            }
            // "Saml2" is used when no caption is configured.
            saml2Options.Caption = !string.IsNullOrEmpty(loginConfiguration.Caption)
                ? loginConfiguration.Caption
                : "Saml2";
            // The identity provider's entity ID comes from the settings, or is empty when none is
            // set. It shares the same SPOptions instance as the middleware options.
            var identityProvider = new Sustainsys.Saml2.IdentityProvider(new EntityId(loginConfiguration.EntityId ?? ""),
                saml2Options.SPOptions)
            {
                MetadataLocation = idpMetadataUrl,
                LoadMetadata = idpMetadataUrl != null,
                AllowUnsolicitedAuthnResponse = loginConfiguration.AllowUnsolicitedAuthnResponse,
                Binding = ParsingBindingType(loginConfiguration.BindingType)
            };
            if (!string.IsNullOrEmpty(loginConfiguration.CertificateName))
            {
                // A process-wide Sustainsys setting. It is switched on whenever a certificate name
                // is configured, even if the lookup below finds nothing.
                Options.GlobalEnableSha256XmlSignatures();
                var certificate = CertificateManager.Get(loginConfiguration.CertificateName,
                    loginConfiguration.CertificatePassword, StoreLocation.LocalMachine);
                // A missing certificate is only logged. Setup goes on without service certificates
                // or extra signing keys.
                if (certificate == null)
                {
                    _serviceProvider.Logger?.Info(GetType(), $"Certificate with name {loginConfiguration.CertificateName} is not recognized or installed.");
                }
                else
                {
                    _serviceProvider.Logger?.Info(GetType(), $"Certificate with name {certificate.FriendlyName} is recognized ");
                    // Use Both with Status Current lets the service provider use this certificate
                    // for signing and for decryption.
                    var serviceCertificate = new ServiceCertificate
                    {
                        Certificate = certificate,
                        Use = CertificateUse.Both,
                        Status = CertificateStatus.Current
                    };

                    saml2Options.SPOptions.ServiceCertificates.Add(serviceCertificate);
                    // The same certificate is also trusted as an identity provider signing key, so
                    // messages signed with it pass signature validation.
                    identityProvider.SigningKeys.AddConfiguredKey(certificate);
                }
                _serviceProvider.Logger?.Info(GetType(), $"Audience mode : {saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction.AudienceMode} ");
                // Runs only in the certificate branch. The audience list is rebuilt only when
                // checking is active (mode not Never) and no allowed URIs exist yet, so configured
                // audiences are never replaced.
                if (saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction.AudienceMode != AudienceUriMode.Never &&
                    !saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction
                        .AllowedAudienceUris.Any())
                {
                    // A new restriction with the same mode gives an empty list to fill.
                    saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction =
                        new AudienceRestriction(saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction.AudienceMode);
                    // The identity provider's entity ID from the settings is allowed as an
                    // audience.
                    if (!string.IsNullOrEmpty(loginConfiguration.EntityId))
                    {
                        saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction
                            .AllowedAudienceUris.Add(new Uri(loginConfiguration.EntityId));
                    }
                    if (!string.IsNullOrEmpty(loginConfiguration.PublicOrigin))
                    {
                        saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction
                            .AllowedAudienceUris.Add(new Uri(loginConfiguration.PublicOrigin.TrimEnd('/') + "/UAS"));
                    }
                }
                // Logged whether or not the list was rebuilt.
                _serviceProvider.Logger?.Info(GetType(), "Allowed audience uris : " + string.Join("--", saml2Options.SPOptions.SystemIdentityModelIdentityConfiguration.AudienceRestriction
                    .AllowedAudienceUris) + " ");
            }

            // Exactly one identity provider is registered for this middleware.
            saml2Options.IdentityProviders.Add(identityProvider);
            // Every notification below is wired to a handler that only logs its arguments when the
            // logger level is Verbose. None of them changes the SAML2 flow.
            saml2Options.Notifications.SignInCommandResultCreated = OnSignInCommandResultCreated;
            saml2Options.Notifications.AcsCommandResultCreated = OnAcsCommandResultCreated;
            saml2Options.Notifications.AuthenticationRequestCreated = OnAuthenticationRequestCreated;
            saml2Options.Notifications.MessageUnbound = OnMessageAcsUnbound;
            saml2Options.Notifications.LogoutCommandResultCreated = OnLogoutCommandResultCreated;
            saml2Options.Notifications.MetadataCommandResultCreated = OnMetadataCommandResultCreated;
            saml2Options.Notifications.MetadataCreated = OnMetadataCreated;
            // The OWIN authentication type, which is fixed no matter what Caption is set.
            saml2Options.AuthenticationType = "SAML2";
            
            saml2Options.SignInAsAuthenticationType = signInAsType;
            // Registration happens last, after all options and the identity provider are filled
            // in.
            appBuilder.UseSaml2Authentication(saml2Options);

        }

        /// <summary>
        /// Matching is exact and case-sensitive. For example, "Artifact" gives Artifact, while
        /// "artifact" or null gives HttpPost.
        /// </summary>
        private Saml2BindingType ParsingBindingType(string saml2ConfigurationBindingType)
        {
            switch (saml2ConfigurationBindingType)
            {
                case "HttpPost":
                    return Saml2BindingType.HttpPost;
                case "Artifact":
                    return Saml2BindingType.Artifact;
                case "HttpRedirect":
                    return Saml2BindingType.HttpRedirect;
                default:
                    return Saml2BindingType.HttpPost;
            }
        }
        /// <summary>
        /// Exact, case-sensitive matching. For example, "Always" gives Always, while "always", null
        /// or empty gives IfIdpWantAuthnRequestsSigned.
        /// </summary>
        private Sustainsys.Saml2.Configuration.SigningBehavior ParseAuthenticateRequestSigningBehavior(string authenticateRequestSigningBehavior)
        {
            switch (authenticateRequestSigningBehavior)
            {
                case "IfIdpWantAuthnRequestsSigned":
                    return SigningBehavior.IfIdpWantAuthnRequestsSigned;
                case "Always":
                    return SigningBehavior.Always;
                case "Never":
                    return SigningBehavior.Never;
                default:
                    return SigningBehavior.IfIdpWantAuthnRequestsSigned;
            }
        }

        /// <summary>
        /// Runs when service provider metadata is built. At Verbose level it logs the entity
        /// descriptor and the URL set as JSON.
        /// </summary>
        private void OnMetadataCreated(ExtendedEntityDescriptor arg1, Sustainsys.Saml2.WebSso.Saml2Urls arg2)
        {
            // Logger is read null-conditionally here as in the calls below, so a null logger
            // skips logging in every handler.
            if (_serviceProvider.Logger?.Level == EventLevel.Verbose)
            {
                _serviceProvider.Logger?.Info(GetType(), "OnMetadataCreated ExtendedEntityDescriptor => " + JsonConvert.SerializeObject(arg1));
                _serviceProvider.Logger?.Info(GetType(), "OnMetadataCreated AuthServicesUrls => " + JsonConvert.SerializeObject(arg2));
            }

        }

        /// <summary>
        /// Runs when the metadata response is ready and logs that command result as JSON.
        /// </summary>
        private void OnMetadataCommandResultCreated(CommandResult obj)
        {
            if (_serviceProvider.Logger?.Level == EventLevel.Verbose)
            {
                _serviceProvider.Logger?.Info(GetType(), "OnMetadataCommandResultCreated => " + JsonConvert.SerializeObject(obj));
            }

        }

        /// <summary>
        /// Runs after an incoming message is unbound from its binding and logs the unbind result.
        /// </summary>
        private void OnMessageAcsUnbound(UnbindResult obj)
        {
            if (_serviceProvider.Logger?.Level == EventLevel.Verbose)
            {
                _serviceProvider.Logger?.Info(GetType(), "On MessageAcsUnbound UnbindResult => " + JsonConvert.SerializeObject(obj));
            }

        }

        /// <summary>
        /// Runs when an authentication request is built. It logs the request, the target identity
        /// provider and the relay properties as three separate entries.
        /// </summary>
        private void OnAuthenticationRequestCreated(Saml2AuthenticationRequest arg1, Sustainsys.Saml2.IdentityProvider arg2, System.Collections.Generic.IDictionary<string, string> arg3)
        {
            if (_serviceProvider.Logger?.Level == EventLevel.Verbose)
            {
                _serviceProvider.Logger?.Info(GetType(), "OnAuthenticationRequestCreated Saml2AuthenticationRequest => " + JsonConvert.SerializeObject(arg1));
                _serviceProvider.Logger?.Info(GetType(), "OnAuthenticationRequestCreated IdentityProvider => " + JsonConvert.SerializeObject(arg2));
                _serviceProvider.Logger?.Info(GetType(), "OnAuthenticationRequestCreated properties => " + JsonConvert.SerializeObject(arg3));
            }
        }

        /// <summary>
        /// Runs after the assertion consumer service creates its result. Only the SAML2 response is
        /// logged; the command result is not.
        /// </summary>
        private void OnAcsCommandResultCreated(CommandResult arg1, Saml2Response arg2)
        {
            if (_serviceProvider.Logger?.Level == EventLevel.Verbose)
            {
                _serviceProvider.Logger?.Info(GetType(), "OnAuthenticationRequestCreated Saml2Response => " + JsonConvert.SerializeObject(arg2));
            }
        }

        /// <summary>
        /// Runs when the sign-in command result is created. Only the properties dictionary is
        /// logged.
        /// </summary>
        private void OnSignInCommandResultCreated(CommandResult arg1, System.Collections.Generic.IDictionary<string, string> arg2)
        {
            if (_serviceProvider.Logger?.Level == EventLevel.Verbose)
            {
                _serviceProvider.Logger?.Info(GetType(), "OnAuthenticationRequestCreated properties => " + JsonConvert.SerializeObject(arg2));
            }

        }

        /// <summary>
        /// Logs the logout result's Content as raw text instead of serializing the whole result.
        /// </summary>
        private void OnLogoutCommandResultCreated(CommandResult obj)
        {
            if (_serviceProvider.Logger?.Level == EventLevel.Verbose)
            {
                _serviceProvider.Logger?.Info(GetType(), "LogoutCommandResultCreated => " + obj.Content);
            }

        }
           #endregion
    }



}
