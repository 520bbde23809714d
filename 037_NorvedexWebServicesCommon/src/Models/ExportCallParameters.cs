/*
 * Carries export settings as JSON-mapped properties. Propagate and ExportTransferedObjects start
 * true, so a payload that omits them still enables both, while ContinueOnConfidential defaults to
 * false.
 */
using Newtonsoft.Json;

namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Parameters for the export execution
    /// </summary>
    public class ExportCallParameters
    {
        [JsonProperty("objects")]
        public string Objects { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("perimeter")]
        public string Perimeter { get; set; }

        [JsonProperty("propagate")]
        public bool Propagate { get; set; } = true;

        /// <summary>
        /// Stays false unless the payload sets it.
        /// </summary>
        [JsonProperty("continue_on_confidential")]
        public bool ContinueOnConfidential { get; set; }

        [JsonProperty("export_transfered_objects")]
        public bool ExportTransferedObjects { get; set; } = true;
    }
}
