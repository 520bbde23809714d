/*
 * Root configuration object. Opt-in serialization reads and writes only WebServicesElement, as the
 * JSON key WebServices, under the contract name Environment.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Models
{
    [DataContract(Name = "Environment", Namespace = "http://norvedex.infrastructure.com/configuration/environment")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ConfigurationElement
    {
        [DataMember]
        [JsonProperty("WebServices")]
        public WebServicesElement WebServicesElement { get; set; }
    }
}
