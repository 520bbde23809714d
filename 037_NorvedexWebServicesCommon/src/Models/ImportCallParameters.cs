/*
 * Import call settings, serialized under snake-case JSON names.
 */
using System;
using Newtonsoft.Json;

namespace Norvedex.WebServices.Common.Models
{

    /// <summary>
    /// Parameters for the import execution
    /// </summary>
    public class ImportCallParameters
    {
        [JsonProperty("filename")]
        public string Filename { get; set; }

        /// <summary>
        /// Each instance gets a new GUID string unless the JSON supplies job_id.
        /// </summary>
        [JsonProperty("job_id")]
        public string JobId { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Starts non-null with default options.
        /// </summary>
        [JsonProperty("import_options")]
        public ImportOptions ImportOptions { get; set; } = new ImportOptions();
    }
}
