/*
 * Root configuration model that Import returns and that Validate, Diagnostic and Execute take,
 * split into general, provider and cors sections.
 */
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class UasSetting
  {
    [JsonProperty("general")]
    public General General { get; set; }
    
    [JsonProperty("provider")]
    public Provider Provider { get; set; }

    [JsonProperty("cors")]
    public Cors Cors { get; set; }
  }
}
