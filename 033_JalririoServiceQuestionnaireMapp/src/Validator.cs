/*
 * Holds one validation rule read from JSON. Every field is nullable, so limits missing from the
 * input stay null rather than becoming zero.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class Validator
    {
        /// <summary>
        /// StringEnumConverter reads and writes the enum member name, so a JSON name that matches
        /// no ValidatorType member fails deserialization.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ValidatorType? Type { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("minValue")]
        public int? MinValue { get; set; }

        [JsonProperty("maxValue")]
        public int? MaxValue { get; set; }

        [JsonProperty("minLength")]
        public int? MinLength { get; set; }

        [JsonProperty("maxLength")]
        public int? MaxLength { get; set; }

        [JsonProperty("allowDigits")]
        public bool? AllowDigits { get; set; }

        [JsonProperty("minCount")]
        public int? MinCount { get; set; }

        [JsonProperty("maxCount")]
        public int? MaxCount { get; set; }

        [JsonProperty("regex")]
        public string Regex { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }
    }
}
