/*
 * Pairs a UserData string with a Request payload that, being a JToken, may hold any JSON value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class RequestModel
    {
        [JsonProperty("UserData")]
        public string UserData { get; set; }

        /// <summary>
        /// JToken = "any" type
        /// </summary>
        [JsonProperty("Request")]
        public JToken Request { get; set; }
    }
}
