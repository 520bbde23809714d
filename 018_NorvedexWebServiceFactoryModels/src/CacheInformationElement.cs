/*
 * Describes the cache section. Json.NET fills TimeToLife and Parameter by name and reads
 * CacheProviderType from the key Type.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Models
{
    public class CacheInformationElement
    {
        public string TimeToLife { get; set; }
        [DataMember]
        [JsonProperty("Type")]
        public string CacheProviderType { get; set; }
        public string Parameter { get; set; }
    }
}
