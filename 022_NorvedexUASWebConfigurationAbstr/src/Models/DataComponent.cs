/*
 * Database connection settings read from the dataComponent section of General, made of plain
 * strings plus one flag.
 */
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class DataComponent
  {
    [JsonProperty("server")]
    public string Server { get; set; }

    [JsonProperty("database")]
    public string Database { get; set; }

    /// <summary>
    /// This is false when the key is missing from the JSON.
    /// </summary>
    [JsonProperty("trustedConnection")]
    public bool TrustedConnection { get; set; }

    [JsonProperty("userId")]
    public string UserId { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }
  }
}
