/*
 * Shared shape for the Microsoft, SalesForce, Google and CustomOpenId entries of Provider: an
 * enable switch, a caption, a server URL and client credentials.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  /// <summary>
  /// The class has no JsonObject attribute, so its camelCase keys come from the JsonProperty names
  /// alone.
  /// </summary>
  public class OAuth2Provider : IProvider
  {
    [JsonProperty("isEnabled")]
    public bool IsEnabled { get; set; }

    [JsonProperty("caption")]
    public string Caption { get; set; }

    [JsonProperty("serverUrl")]
    public string ServerUrl { get; set; }

    [JsonProperty("clientId")]
    public string ClientId { get; set; }

    [JsonProperty("clientSecret")]
    public string ClientSecret { get; set; }
  }
}
