namespace Norvedex.WebServices.ImportExport.Controllers.Models
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Task Status Model.
    /// </summary>
    [DataContract]
    public class JobInfo
    {
        /// <summary>
        /// Gets or sets Reason
        /// </summary>
        [JsonProperty("reason", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "reason", IsRequired = false, EmitDefaultValue = false)]
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets Result.
        /// </summary>
        [JsonProperty("result", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "result", IsRequired = false, EmitDefaultValue = false)]
        public string Result { get; set; }
        
        /// <summary>
        /// Gets or sets Rejects
        /// </summary>
        [JsonProperty("rejects", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "rejects", IsRequired = false, EmitDefaultValue = false)]
        public bool Rejects { get; set; }

        /// <summary>
        /// Gets or sets RejectsFileName.
        /// </summary>
        [JsonProperty("rejects_file_name", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "rejects_file_name", IsRequired = false, EmitDefaultValue = false)]
        public string RejectsFileName { get; set; }

        /// <summary>
        /// Gets or sets ErrorMessage.
        /// </summary>
        [JsonProperty("errmsg", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "errmsg", IsRequired = false, EmitDefaultValue = false)]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets Step.
        /// </summary>
        [JsonProperty("step", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "step", IsRequired = false, EmitDefaultValue = false)]
        public string Step { get; set; }

        /// <summary>
        /// Gets or sets NbObjectsCollected.
        /// </summary>
        [JsonProperty("nb_objects_collected", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "nb_objects_collected", IsRequired = false, EmitDefaultValue = false)]
        public int? NbObjectsCollected { get; set; }

        /// <summary>
        /// Gets or sets NbObjectsWritten.
        /// </summary>
        [JsonProperty("nb_objects_written", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "nb_objects_written", IsRequired = false, EmitDefaultValue = false)]
        public int? NbObjectsWritten { get; set; }

        /// <summary>
        /// Gets or sets TimeEllapsed.
        /// </summary>
        [JsonProperty("time_ellapsed", NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "time_ellapsed", IsRequired = false, EmitDefaultValue = false)]
        public int? TimeEllapsed { get; set; }
    }
}
