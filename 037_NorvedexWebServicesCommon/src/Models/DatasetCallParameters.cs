using Newtonsoft.Json;

namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Parameters for the dataset execution
    /// </summary>
    public class DatasetCallParameters
    {
        /// <summary>
        /// Same JSON names as DatasetProcessRequest, but Regenerate defaults to true.
        /// </summary>
        [JsonProperty("datasetId")]
        public string DatasetId { get; set; }

        [JsonProperty("regenerate")]
        public bool Regenerate { get; set; } = true;
    }
}
