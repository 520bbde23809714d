/*
 * SAML2 provider settings: a caption, metadata cache and validity durations, a contact person, a
 * metadata location, an entity id, a signing certificate, an organization, a sign-on URL, and
 * whether assertions must be signed.
 */
using System;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class Saml2 : IProvider
  {
    [JsonProperty("isEnabled")]
    public bool IsEnabled { get; set; }

    [JsonProperty("caption")]
    public string Caption { get; set; }

    /// <summary>
    /// Json.NET reads and writes a TimeSpan as text, for example "1.02:00:00" for one day and two
    /// hours.
    /// </summary>
    [JsonProperty("metadataCacheDuration")]
    public TimeSpan MetadataCacheDuration { get; set; }

    [JsonProperty("validDuration")]
    public TimeSpan ValidDuration { get; set; }

    [JsonProperty("contactPerson")]
    public ContactPerson ContactPerson { get; set; }

    [JsonProperty("metadataLocation")]
    public string MetadataLocation { get; set; }

    [JsonProperty("entityId")]
    public string EntityId { get; set; }

    /// <summary>
    /// This key is all lowercase, while General uses signingCertificate for the same type.
    /// </summary>
    [JsonProperty("signingcertificate")]
    public SigningCertificate SigningCertificate { get; set; }

    [JsonProperty("organization")]
    public Organization Organization { get; set; }

    [JsonProperty("signOnUrl")]
    public string SignOnUrl { get; set; }

    [JsonProperty("wantAssertionSigned")]
    public bool WantAssertionSigned { get; set; }
  }
}
