/*
 * Holds the same export fields as ExportCallParameters, but inherits from ProcessRequest, so the
 * request also carries the environment, repository, profile and token values marked Required.
 */
using Newtonsoft.Json;

namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Parameters for the export execution
    /// </summary>
    public class ExportProcessRequest : ProcessRequest
    {
        [JsonProperty("objects")]
        public string Objects { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("perimeter")]
        public string Perimeter { get; set; }

        /// <summary>
        /// Starts true, so only an explicit false in the JSON turns propagation off.
        /// </summary>
        [JsonProperty("propagate")]
        public bool Propagate { get; set; } = true;

        [JsonProperty("continue_on_confidential")]
        public bool ContinueOnConfidential { get; set; }

        [JsonProperty("export_transfered_objects")]
        public bool ExportTransferedObjects { get; set; } = true;
    }
}
