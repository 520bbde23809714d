/*
 * A certificate name and password pair, used by both General and Saml2.
 */
using Newtonsoft.Json;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  [JsonObject]
  public class SigningCertificate
  {
    [JsonProperty("certificateName")]
    public string CertificateName { get; set; }

    [JsonProperty("certificatePassword")]
    public string CertificatePassword { get; set; }
  }
}
