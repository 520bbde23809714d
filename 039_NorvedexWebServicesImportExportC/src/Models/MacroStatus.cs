namespace Norvedex.WebServices.ImportExport.Controllers.Models
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// The wire keys job_status and job_info are set for both Json.NET and DataContract
    /// serializers, so keep both attributes in step.
    /// </summary>
    [DataContract(Name = "macro_status")]
    public class MacroStatus
    {
        /// <summary>
        /// Gets or sets JobStatus
        /// </summary>
        [JsonProperty("job_status")]
        [DataMember(Name = "job_status")]
        public string JobStatus { get; set; }

        /// <summary>
        /// Gets or sets JobInfo
        /// </summary>
        [JsonProperty("job_info")]
        [DataMember(Name = "job_info")]
        public JobInfo JobInfo { get; set; }
    }
}
