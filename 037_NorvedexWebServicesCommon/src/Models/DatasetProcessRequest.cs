/*
 * Adds a dataset ID and a regenerate flag to ProcessRequest.
 */
using Newtonsoft.Json;

namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Parameters for the datasets execution
    /// </summary>
    public class DatasetProcessRequest : ProcessRequest
    {
        [JsonProperty("datasetId")]
        public string DatasetId { get; set; }

        /// <summary>
        /// There is no initializer, so an omitted regenerate field stays false.
        /// </summary>
        [JsonProperty("regenerate")]
        public bool Regenerate { get; set; }
    }
}
