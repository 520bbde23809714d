/*
 * General section of UasSetting, holding version and topology plus the nested front server, data
 * component and signing certificate objects.
 */
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class General
  {
    [JsonProperty("jalririoVersion")]
    public string JalririoVersion { get; set; }

    [JsonProperty("topology")]
    public string Topology { get; set; }

    /// <summary>
    /// The JSON key is all lowercase, unlike the property name.
    /// </summary>
    [JsonProperty("frontserver")]
    public FrontServer Frontserver { get; set; }

    [JsonProperty("dataComponent")]
    public DataComponent DataComponent { get; set; }

    [JsonProperty("signingCertificate")]
    public SigningCertificate SigningCertificate { get; set; }
  }
}
