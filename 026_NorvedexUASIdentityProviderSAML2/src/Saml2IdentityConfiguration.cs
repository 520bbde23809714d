/*
 * Holds the settings for one SAML2 identity provider, deserialized with Newtonsoft.Json from the
 * plugin's Parameters string. Saml2IdentityConfiguration nests organization and contact details.
 * The provider's Configure method copies these values into Sustainsys.Saml2 options. String
 * settings such as BindingType and AuthenticateRequestSigningBehavior are turned into enums there,
 * and unrecognised text falls back to a default.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Norvedex.UAS.IdentityProvider.SAML2
{
    /// <summary>
    /// Organization details for service provider metadata. Language is the culture name used for
    /// Name, DisplayName and Url, so CultureInfo must accept it whenever any of those three is
    /// non-empty.
    /// </summary>
    public class UasOrganization
    {
        [DataMember]
        [JsonProperty]
        public string Language { get; set; }

        [DataMember]
        [JsonProperty]
        public string DisplayName { get; set; }

        [DataMember]
        [JsonProperty]
        public string Name { get; set; }

        [DataMember]
        [JsonProperty]
        public string Email { get; set; }

        [DataMember]
        [JsonProperty]
        public string Url { get; set; }
    }

    [DataContract]
    [JsonObject]
    public class Saml2IdentityConfiguration
    {
        [DataMember]
        [JsonProperty]
        public string Caption { get; set; }

        [DataMember]
        [JsonProperty]
        public bool Enabled { get; set; }

        [DataMember]
        [JsonProperty]
        public bool AllowUnsolicitedAuthnResponse { get; set; }

        [DataMember]
        [JsonProperty]
        public TimeSpan MetadataCacheDuration { get; set; }

        [DataMember]
        [JsonProperty]
        public TimeSpan ValidDuration { get; set; }

        /// <summary>
        /// Identity provider metadata URL. Only null turns metadata loading off; an empty string
        /// still sets LoadMetadata to true.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string MetadaLocation { get; set; }

        [DataMember]
        [JsonProperty]
        public string EntityId { get; set; }

        [DataMember]
        [JsonProperty]
        public string RequestedAttributes { get; set; }

        [DataMember]
        [JsonProperty]
        public string CertificatePassword { get; set; }

        /// <summary>
        /// When empty, no certificate is loaded, SHA-256 XML signatures are not enabled and the
        /// audience list is left alone.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string CertificateName { get; set; }

        [DataMember]
        [JsonProperty]
        public string SignOnUrl { get; set; }

        /// <summary>
        /// Text that is not an exact match for a known value, including null, falls back to
        /// IfIdpWantAuthnRequestsSigned.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string AuthenticateRequestSigningBehavior { get; set; } = "IfIdpWantAuthnRequestsSigned";

        /// <summary>
        /// A field rather than a property, but still serialized through its attributes.
        /// Unrecognised text falls back to HttpPost.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string BindingType = "HttpPost";

        [DataMember]
        [JsonProperty]
        public UasOrganization Organization { get; set; }

        [DataMember]
        [JsonProperty]
        public bool WantAssertionSigned { get; set; }

        public ContactPerson ContactPerson { get; set; }

        [DataMember]
        [JsonProperty]
        public Uri ReturnUrl { get; set; }

        /// <summary>
        /// Configure overwrites this with the UAS configuration row's PublicOrigin, so any value in
        /// the JSON is replaced.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string PublicOrigin { get; set; }

    }

    [DataContract]
    [JsonObject]
    public class ContactPerson
    {
        [DataMember]
        [JsonProperty]
        public string Email { get; set; }

        /// <summary>
        /// Configure maps the exact text "Administrative" to ContactType.Administrative and every
        /// other value to ContactType.Billing.
        /// </summary>
        public string Type { get; internal set; }
    }
}
