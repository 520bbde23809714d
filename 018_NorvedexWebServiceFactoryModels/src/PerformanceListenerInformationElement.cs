/*
 * Performance listener settings shaped like the logger ones; Level is LogAlways when omitted.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Models
{
    [DataContract]
    [JsonObject]
    public class PerformanceListenerInformationElement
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
        /// <summary>
        /// Without DataMember, the data-contract serializer skips this, while Json.NET still maps
        /// it under the opt-out default of [JsonObject].
        /// </summary>
        public string Name { get; set; }
    }
}
