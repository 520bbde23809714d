/*
 * Swagger settings with opt-in serialization. SwaggerVersion travels as the key Version, and
 * IsEnabled is false unless the source sets it.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Norvedex.WebServiceFactory.Models
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class SwaggerSetting
    {

        [DataMember]
        [JsonProperty("Version")]
        public string SwaggerVersion { get; set; }

        [DataMember]
        [JsonProperty]
        public string SwaggerTitle { get; set; }
        [DataMember]
        [JsonProperty]
        public bool IsEnabled { get; set; }
        [DataMember]
        [JsonProperty]
        public string Register { get; set; }
        /// <summary>
        /// These defaults apply only when a constructor runs. Json.NET keeps them for missing keys
        /// and overwrites them, even with explicit null. The data-contract serializer builds the
        /// object without running them.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string ProxyUrl { get; set; } = "http://proxy-host.example:43117/api/v1.0/UASProxy";
        [DataMember]
        [JsonProperty]
        public string ClientId { get; set; } = "swagger";
        [DataMember]
        [JsonProperty]
        public string ClientSecret { get; set; } = "secret";
    }
}
