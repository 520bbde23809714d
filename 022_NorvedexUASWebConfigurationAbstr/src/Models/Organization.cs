/*
 * Organization details referenced by the SAML2 settings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  public class Organization
  {
    /// <summary>
    /// JsonProperty with no name keeps the C# names, so these keys are PascalCase, for example
    /// "DisplayName", unlike the camelCase keys elsewhere.
    /// </summary>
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
}
