/*
 * CORS settings, where Cors holds a list of CorsItem entries and each entry pairs a url with a
 * client.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class Cors
  {
    [JsonProperty("corsItems")]
    public List<CorsItem> CorsItems { get; set; }
  }

  /// <summary>
  /// The string given to JsonObject sets a container id, not a JSON key.
  /// </summary>
  [JsonObject("corsItem")]
  public class CorsItem
  {
    [JsonProperty("url")]
    public string Url { get; set; }

    [JsonProperty("client")]
    public string Client { get; set; }
  }
}
