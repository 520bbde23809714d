/*
 * Serializer options kept as strings, so any text loads here, and turning them into real Json.NET
 * settings is left to the code that reads them.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Norvedex.WebServiceFactory.Models
{
    [DataContract]
    [JsonObject]
    public class SerializerSetting
    {
        [DataMember]
        [JsonProperty]
        public string Formatting { get; set; }
        [DataMember]
        [JsonProperty]
        public string ContractResolver { get; set; }
        [DataMember]
        [JsonProperty]
        public string DateTimeZoneHandling { get; set; }
    }
}
