/*
 * Holds one import option, a validation mode that defaults to "Standard".
 */
using Newtonsoft.Json;

namespace Norvedex.WebServices.Common.Models
{
    public class ImportOptions
    {
        [JsonProperty("validate")]
        public string Validate { get; set; } = "Standard";
    }
}
