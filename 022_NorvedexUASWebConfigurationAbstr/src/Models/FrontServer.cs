/*
 * Front-end server settings nested under the frontserver key of General.
 */
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class FrontServer
  {
    [JsonProperty("useHttps")]
    public bool UseHttps { get; set; }

    /// <summary>
    /// The property starts as an empty string, so a missing key gives "" rather than null, but an
    /// explicit JSON null still sets null.
    /// </summary>
    [JsonProperty("frontUrl")]
    public string FrontUrl { get; set; } = "";

    [JsonProperty("sspUrl")]
    public string SspUrl { get; set; } = "";

    [JsonProperty("securityKey")]
    public string SecurityKey { get; set; } = "";
  }
}
