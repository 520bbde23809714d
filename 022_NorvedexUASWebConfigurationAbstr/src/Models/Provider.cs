/*
 * Collects every sign-in provider under the provider key of UasSetting, one property per provider,
 * with four of them sharing OAuth2Provider.
 */
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class Provider
  {
    [JsonProperty("saml2")]
    public Saml2 Saml2 { get; set; }

    /// <summary>
    /// From here down the keys are PascalCase, while saml2 is lowercase; Json.NET writes each key
    /// exactly as given but matches it case-insensitively when reading.
    /// </summary>
    [JsonProperty("Jalririo")]
    public Jalririo Jalririo { get; set; }

    [JsonProperty("Microsoft")]
    public OAuth2Provider Microsoft { get; set; }

    [JsonProperty("SalesForce")]
    public OAuth2Provider SalesForce { get; set; }

    [JsonProperty("Windows")]
    public Windows Windows { get; set; }

    [JsonProperty("Google")]
    public OAuth2Provider Google { get; set; }

    [JsonProperty("CustomOpenId")]
    public OAuth2Provider CustomOpenId { get; set; }
  }
}
