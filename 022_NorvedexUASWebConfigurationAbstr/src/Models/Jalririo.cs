/*
 * Provider entry whose only setting is the IsEnabled switch that IProvider requires.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class Jalririo : IProvider
  {
    [JsonProperty("isEnabled")]
    public bool IsEnabled { get; set; }
  }
}
