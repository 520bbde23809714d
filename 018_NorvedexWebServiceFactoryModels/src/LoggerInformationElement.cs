/*
 * Logger settings: its Type, Parameter text, Name and an EventLevel. When Level is absent it stays
 * 0, which is LogAlways.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Models
{
    [DataContract]
    [JsonObject]
    public class LoggerInformationElement
    {
        [DataMember]
        [JsonProperty]
        public string Type { get; set; }
        [DataMember]
        [JsonProperty]
        public string Parameter { get; set; }
        [DataMember]
        [JsonProperty]
        public EventLevel Level { get; set; }
        [DataMember]
        [JsonProperty]
        public string Name { get; set; }
    }
}
