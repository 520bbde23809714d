/*
 * One entry of the package list. It gives a Name plus Package, Type and ConnectionString as plain
 * text that the consuming code must interpret.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Norvedex.WebServiceFactory.Models
{
    [DataContract]
    [JsonObject]
    public class PackageElement
    {
        [DataMember]
        [JsonProperty]
        public string Name { get; set; }
        [DataMember]
        [JsonProperty]
        public string Package { get; set; }
        [DataMember]
        [JsonProperty]
        public string Type { get; set; }
        [DataMember]
        [JsonProperty]
        public string ConnectionString { get; set; }
    }
}
