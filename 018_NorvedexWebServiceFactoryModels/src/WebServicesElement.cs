/*
 * Groups one web service's configuration sections beneath the root object. With no class
 * attribute, Json.NET maps every public property, and the JsonProperty names give the keys
 * Performance, Logger, Cache, Authentication, Package, Serializer and Swagger. A section missing
 * from the input leaves its property null, which every caller must handle.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Norvedex.WebServiceFactory.Models
{
    public class WebServicesElement
    {
        [DataMember]
        [JsonProperty]
        public string Name { get; set; }
        [DataMember]
        [JsonProperty("Performance")]
        public PerformanceListenerInformationElement PerformanceInformation { get; set; }
        [DataMember]
        [JsonProperty("Logger")]
        public LoggerInformationElement LoggerInformation { get; set; }
        [DataMember]
        [JsonProperty("Cache")]
        public CacheInformationElement CacheInformation { get; set; }
        [DataMember]
        [JsonProperty("Authentication")]
        public AuthenticationInformationElement AuthenticationInformation { get; set; }
        [DataMember]
        [JsonProperty("Package")]
        public PackageInformationElement PackageInformation { get; set; }
        [DataMember]
        [JsonProperty("Serializer")]
        public SerializerSetting SerializerSettings { get; set; }
        [DataMember]
        [JsonProperty("Swagger")]
        public SwaggerSetting Swagger { get; set; }
    }
}
