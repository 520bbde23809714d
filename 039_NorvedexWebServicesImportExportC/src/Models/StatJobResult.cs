namespace Norvedex.WebServices.ImportExport.Controllers.Models
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Run Job Result Model.
    /// </summary>
    [DataContract]
    public class StatJobResult
    {
        /// <summary>
        /// Gets or sets BearerToken.
        /// </summary>
        [DataMember]
        public string BearerToken { get; set; }

        /// <summary>
        /// Gets or sets JalririoSessionToken.
        /// </summary>
        [DataMember]
        public string JalririoSessionToken { get; set; }

        /// <summary>
        /// Gets or sets JobId.
        /// </summary>
        [JsonProperty("job_id")]
        [DataMember(Name = "job_id")]
        public string JobId { get; set; }
    }
}
