/*
 * SAML2 contact entry that Newtonsoft.Json writes under the camelCase keys contactEmail and
 * contactType.
 */
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class ContactPerson
  {
    [JsonProperty("contactEmail")]
    public string ContactEmail { get; set; }

    [JsonProperty("contactType")]
    public string ContactType { get; set; }
  }
}
