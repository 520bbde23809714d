/*
 * Windows sign-in provider with only an enable switch and a caption.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class Windows : IProvider
  {
    /// <summary>
    /// The isEnabled key matches the one used by the other IProvider models.
    /// </summary>
    [JsonProperty("isEnabled")]
    public bool IsEnabled { get; set; }

    [JsonProperty("caption")]
    public string Caption { get; set; }
  }
}
